/*
 * Runs the in-game escape menu. ShowMenu disables player input, shows only the buttons valid for
 * the session, activates the menu and adds an "esc" mouse lock. HideMenu and QuitToMainMenu each
 * undo the visibility and remove that lock, and HideMenu also restores input. Calls should be
 * paired so the "esc" lock added on show is removed again.
 */
using UnityEngine;
using ConcGame;

public class EscapeMenu : MonoBehaviour {

	public GameServer server;

    public GameObject changeSkillButton;
    public GameObject changeMapButton;
    public GameObject gotoHUBButton;

	void Start()
	{
		
	}
	
	void Update()
	{
        if( !Globals.inGame)
            return;
    }

	public void ShowMenu()
	{
		GameEventManager.actionDisablePlayerInput();
        
        gotoHUBButton.SetActive(Globals.isMultiplayer);
        changeSkillButton.SetActive(Globals.isMultiplayer);
        // Changing map is offered only to a multiplayer host.
        changeMapButton.SetActive(Globals.isMultiplayer && server.isHostingGame);
        
        gameObject.SetActive( true);

        MouseLocker.AddLock("esc"); // disallow mouse movement in camera

    }

	public void HideMenu()
	{
		GameEventManager.actionEnablePlayerInput();
        gameObject.SetActive( false);

        MouseLocker.RemoveLock("esc"); // reallow mouse movement in camera
    }

	public void QuitToMainMenu()
	{
        GameEventManager.actionReturnToMainMenu();
        gameObject.SetActive( false);

        MouseLocker.RemoveLock("esc"); // reallow mouse movement in camera
    }

	public void GoToHUB()
	{
        // The loop keeps the last local player it finds; if there is none, null is passed to the
        // teleport event.
        CPMPlayer player = null;
        foreach (PlayerNetworking netPlayer in Object.FindObjectsOfType<PlayerNetworking>() )
        {
           if( netPlayer.IsLocalPlayer() )
           {
               player = netPlayer.GetComponent<CPMPlayer>();
           }
        }
        GameEventManager.actionTeleportToHUB(player);


        // Hiding afterwards also restores input and removes the mouse lock.
        HideMenu();
    }

	public void ResumeGame()
	{
		HideMenu();
	}
}
