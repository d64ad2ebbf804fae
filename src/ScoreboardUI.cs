/*
 * Fills one scoreboard row with a player's name, jump text and ping.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreboardUI : MonoBehaviour
{
    public Text playerName;
    public Text playerJump;
    public Text playerPing;

    public void Setup(string name, string jump, int ping)
    {
        playerName.text = name;
        playerPing.text = ping.ToString();

        playerJump.text = jump;
    }
}
