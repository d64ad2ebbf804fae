/*
 * Returns to the main menu and, once the menu has loaded, restores the skill that was selected and
 * reopens the singleplayer menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ConcGame;

public class LevelCompleteOverlay : MonoBehaviour
{
    void Start()
    {
    }

    public void ReturnToMenu()
    {
        // Read before leaving, so the post-load delegate can set it back.
        MapSkillType lastSkill = Globals.selectedSkill;
        GameEventManager.actionReturnToMainMenu();

        UIMaster uim = FindObjectOfType<UIMaster>();
        uim.onPostLoadCallback += delegate ()
        {
            Debug.Log("set skill type to " + lastSkill);
            Globals.selectedSkill = lastSkill;
            GameEventManager.onSelectSkillType();
            uim.singleplayerMenu.SetActive(true);
        };
        gameObject.SetActive(false);
    }




}
