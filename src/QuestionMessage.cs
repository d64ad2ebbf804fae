/*
 * A network message of four strings: a question, its title and its yes and no texts.
 */
using UnityEngine.Networking;

public class QuestionMessage : MessageBase
{
    public string question;
    public string title;
    public string yes;
    public string no;
}
