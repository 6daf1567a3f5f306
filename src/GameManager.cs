/*
 * Keeps one persistent object that holds the signed-in player's nickname, inventory string and
 * money, and handles the login and registration screens. Login and Register read UI input fields
 * by name, build WHERE or VALUES fragments for the AdminMySQL component on the same object, and
 * write status text back to named UI labels. Passwords go through MD5Convert before being compared
 * or stored, so both paths must keep using the same conversion. Start must have run, so that ASql
 * is set, before either button handler is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MySql.Data;
using MySql.Data.MySqlClient;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public string NickName;
    public string Inventory;
    [HideInInspector]
    public int money;
    private AdminMySQL ASql;
    private void Awake()
    {
        // The first instance becomes the shared one, and any later copy destroys its own object,
        // so scene loads keep a single manager.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
        ASql = GetComponent<AdminMySQL>();

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetNick() {
        InputField Nick = GameObject.Find("Nick").GetComponent<InputField>();
        NickName = Nick.text;
        // The nickname survives the scene load because this object persists.
        SceneManager.LoadScene("main");
    }

    public void Login() {

        string LNick = GameObject.Find("LoginNick").GetComponent<InputField>().text;
        string LPassword = GameObject.Find("LoginPassword").GetComponent<InputField>().text;

        // Both values are escaped before going inside quotes, and the stored hash is matched
        // against the hash of the typed password.
        string query = string.Format("`users` WHERE `nickname` = '{0}' AND `password` = '{1}'", MySqlHelper.EscapeString(LNick), MySqlHelper.EscapeString(MD5Convert(LPassword)));
        MySqlDataReader result = ASql.Select(query);
        if (result.HasRows) {
            while (result.Read()){
                Debug.Log("Logged!");
                // Column positions are fixed: 1 is the nickname, 4 the money and 5 the inventory
                // string; if several rows match, the last one read wins.
                NickName = result.GetString(1);
                Inventory = result.GetString(5);
                money = result.GetInt32(4);
            }
            // The reader is closed before the scene loads so the shared connection is free for the
            // next command.
            result.Close();
            changeScene("SampleScene");
        } else
        {
            GameObject.Find("LoginStatus").GetComponent<Text>().text = "<b><color=red>Nickname or password are invalid!</color></b>";
            Debug.Log("Not Logged :(");
            result.Close();
        }
    }
    public void changeScene(string scene)
    {
        SceneManager.LoadScene(scene);
    }

    public string MD5Convert(string key) {
        byte[] textToBytes = System.Text.Encoding.ASCII.GetBytes(key);
        using (MD5 md5 = MD5.Create()) {
            byte[] result = md5.ComputeHash(textToBytes);
            // The 16 digest bytes are turned back into text with ASCII decoding, not hex; Register
            // stores text made the same way, so login comparisons line up.
            return System.Text.Encoding.ASCII.GetString(result);
        }
    }

    public void Register() {
        string RNick = GameObject.Find("RegisterNick").GetComponent<InputField>().text;
        string RPassword = GameObject.Find("RegisterPassword").GetComponent<InputField>().text;
        string REmail = GameObject.Find("RegisterEmail").GetComponent<InputField>().text;

        string query = string.Format("`users` WHERE `nickname` = '{0}'", MySqlHelper.EscapeString(RNick));

        MySqlDataReader result = ASql.Select(query);
        Debug.Log(REmail);
        // Each of the characters * ' " , & # ^ in the email is replaced with a comma before the
        // email lookup and the insert.
        REmail = new Regex("[*'\",&#^]").Replace(REmail, ",");
        Debug.Log(REmail);
        // Each lookup's reader is closed before the next command runs, because only one reader can
        // be open on the connection at a time.
        if (result.HasRows) {
            GameObject.Find("RegisterStatus").GetComponent<Text>().text = "<b><color=red>Nick or email already used!</color></b>";
            Debug.Log("Nick or email already used!");
            result.Close();
            return;
        }
        result.Close();
        query = string.Format("`users` WHERE `email` = '{0}'", MySqlHelper.EscapeString(REmail));
        MySqlDataReader result2 = ASql.Select(query);
        if (result2.HasRows) {
            GameObject.Find("RegisterStatus").GetComponent<Text>().text = "<b><color=red>Nick or email already used!</color></b>";
            Debug.Log("Nick or email already used!");
            result2.Close();
            return;
        }
        result2.Close();
        // The success text is set before the insert runs.
        GameObject.Find("RegisterStatus").GetComponent<Text>().text = "<b><color=green>Successfully registed!</color></b>";

        string query2 = string.Format("`users` (`nickname`,`email`,`password`) VALUES ('{0}','{1}','{2}')", MySqlHelper.EscapeString(RNick), MySqlHelper.EscapeString(REmail), MySqlHelper.EscapeString(MD5Convert(RPassword)));
        Debug.Log("Registed");
        // Insert returns a reader even though INSERT yields no rows, and it is closed straight
        // away to free the connection.
        MySqlDataReader resultfinal = ASql.Insert(query2);
        resultfinal.Close();
    }
}
