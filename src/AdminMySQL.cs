/*
 * Builds a MySQL connection string from inspector fields, opens one shared connection in Start,
 * and exposes helpers that run SELECT, INSERT and UPDATE text on that connection, which is closed
 * when the application quits. Each helper puts a keyword in front of the caller's fragment and
 * returns an open reader, which the caller must close before sending the next command on the same
 * connection. Callers must wait until Start has run, because connection is null before then.
 */
using UnityEngine;
using MySql.Data;
using MySql.Data.MySqlClient;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AdminMySQL : MonoBehaviour
{
    public string DBServer, DBName, DBUser, DBPassword;

    private string ConnectionString;

    MySqlConnection connection;


    void Start()
    {
        ConnectionString = string.Format(@"Server={0};database={1};UID={2};password={3};old guids=true", DBServer.ToString(), DBName.ToString(), DBUser.ToString(), DBPassword.ToString());
        // The password is left out of the logged line.
        Debug.Log(string.Format(@"Server={0};database={1};UID={2}", DBServer, DBName, DBUser));
        ConnectToServer();
    }

    void ConnectToServer()
    {
        connection = new MySqlConnection(ConnectionString);
        try
        {
            // A failure here is only logged, so connection stays assigned but closed, and the
            // helpers below will throw when they use it.
            connection.Open();
            Debug.Log("Connected to DB");
        }
        catch (MySqlException ex)
        {
            Debug.Log("Error connect to DB: " + ex);
        }
    }

    public MySqlDataReader Select(string _select)
    {
        MySqlCommand cmd = connection.CreateCommand();
        // Example: Select("`users`") runs SELECT * FROM `users`.
        cmd.CommandText = string.Format(@"SELECT * FROM {0}", _select);
        return cmd.ExecuteReader();
    }
    public MySqlDataReader Insert(string _insert)
    {
        MySqlCommand cmd = connection.CreateCommand();
        cmd.CommandText = string.Format(@"INSERT INTO {0}", _insert);
        return cmd.ExecuteReader();
    }
    public MySqlDataReader UpdateRow(string _update, int value, string nick)
    {
        MySqlCommand cmd = connection.CreateCommand();
        // The fragment is expected to contain @money and @nick placeholders, which the two
        // parameters below fill in.
        cmd.CommandText = string.Format(@"UPDATE {0}",_update);
        cmd.Parameters.AddWithValue("@money", value);
        cmd.Parameters.AddWithValue("@nick", nick);
        return cmd.ExecuteReader();
    }

    private void OnApplicationQuit()
    {
        connection.Close();
        Debug.Log("Application ending after " + Time.time + " seconds");
    }

}
