// Runs the start as a player does (typed commands in, printed lines out), with a game server stand-in and accounts of its own.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MySql.Data.MySqlClient;

static class Play
{
    static int port = 4600 + Environment.ProcessId % 1000;

    static string Root(string dir) => File.Exists(Path.Combine(dir, "Game.csproj")) ? dir : Root(Path.GetDirectoryName(dir));

    static Process Start(string file, string args, string input, string server)
    {
        var info = new ProcessStartInfo(file, args) { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Root(AppContext.BaseDirectory) };
        info.Environment["GAME_SERVER"] = server;
        info.Environment["PORT"] = server.Substring(server.LastIndexOf(':') + 1);
        Process p = Process.Start(info);
        p.StandardInput.Write(input);
        p.StandardInput.Close();
        return p;
    }

    // A game server stand-in on a port of its own, stopped when the test ends.
    public static string Server(out Process server)
    {
        string url = "http://127.0.0.1:" + Interlocked.Increment(ref port);
        server = Start("node", "stubs/server/server.js", "", url);
        server.StandardOutput.ReadLine();
        return url;
    }

    public static Task<string> Player(string commands, string server = "http://127.0.0.1:1") =>
        Start("dotnet", Path.Combine(AppContext.BaseDirectory, "Game.dll"), commands.Replace("; ", "\n") + "\n", server).StandardOutput.ReadToEndAsync();

    public static string Run(string commands) => Player(commands).Result;

    static MySqlCommand Sql(string text, string nick)
    {
        var db = new MySqlConnection("Server=127.0.0.1;database=game;UID=game;password=game");
        db.Open();
        MySqlCommand cmd = db.CreateCommand();
        cmd.CommandText = text;
        cmd.Parameters.AddWithValue("@nick", nick);
        return cmd;
    }

    // An account with this money and inventory; the password is "secret".
    public static string Account(int money, string inventory = "")
    {
        string nick = "p" + Guid.NewGuid().ToString("N").Substring(0, 10);
        MySqlCommand cmd = Sql("INSERT INTO `users` (`nickname`,`email`,`password`,`money`,`inventory`) VALUES (@nick,@nick,@password,@money,@inventory)", nick);
        cmd.Parameters.AddWithValue("@password", new GameManager().MD5Convert("secret"));
        cmd.Parameters.AddWithValue("@money", money);
        cmd.Parameters.AddWithValue("@inventory", inventory);
        cmd.ExecuteNonQuery();
        return nick;
    }

    // An inventory string as InventoryManager writes it, with these items in these slots.
    public static string Inventory(params (int slot, int id, int amount)[] items)
    {
        var im = new InventoryManager();
        foreach (var (slot, id, amount) in items) im.inventory[slot] = new InventoryManager.Item(id, amount);
        return im.ToStringInventory();
    }

    public static int Money(string nick) => (int)Sql("SELECT `money` FROM `users` WHERE `nickname`=@nick", nick).ExecuteScalar();

    public static string Email(string nick) => (string)Sql("SELECT `email` FROM `users` WHERE `nickname`=@nick", nick).ExecuteScalar();

    public static string Login(string nick) => $"type LoginNick {nick}; type LoginPassword secret; click Login; frames 10";
}

static class Two
{
    // Two players on one game server stand-in; the second starts a moment after the first. Returns what each printed, and the server.
    public static (string, string, string) Play(string first, string second)
    {
        string server = global::Play.Server(out var process);
        using (process)
        {
            Task<string> a = global::Play.Player(first, server);
            Thread.Sleep(200);
            string b = global::Play.Player(second, server).Result;
            string output = a.Result;
            process.Kill();
            return (output, b, process.StandardOutput.ReadToEnd());
        }
    }
}
