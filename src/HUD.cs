/*
 * Drives the in-game HUD. Start subscribes handlers to GameEventManager events that reset the
 * jump, fail, timer and item counters and show or hide them, then hides the HUD until an event
 * activates it. The jumpNumber, consumedCount and failCount setters rewrite their Text elements at
 * once, so handlers only assign values. The timer is shared state: jumpStartTime marks the start,
 * and a non-zero savedJumpTime freezes the shown time, which Update redraws every frame. Centre
 * messages and jump-history rows are cloned from inactive template objects into the template's
 * parent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ConcGame;

public class HUD : MonoBehaviour {
    
	public GameObject prefabCenterMessage;
	public Image concDisplayIcon;

    public Text concCounter;
    public Text jumpCounter;
    public Text failCounter;
    public Text jumpTimer;
    public Text itemsConsumedCounter;
    public Text ready;

    public GameObject prefabJumpListEntry;
	private float jumpStartTime;
	public float savedJumpTime;

	[HideInInspector]
    private int _jumpNumber = 0;
	
    /// <summary>
    /// Setting this refreshes the label at once; for example 3 shows "Jump 3".
    /// </summary>
    public  int jumpNumber 
	{
		get
		{ 
			return this._jumpNumber;
		}
		set
		{
			this._jumpNumber = value;
			UpdateJumpNumber();
		}
	}
	private void UpdateJumpNumber()
	{
		jumpCounter.text = "Jump " + this._jumpNumber;
	}

	[HideInInspector]
	private int _consumedCount = 0;
	public  int consumedCount
	{
		get
		{ 
			return this._consumedCount;
		}
		set
		{
			this._consumedCount = value;
			UpdateConsumedCount();
		}
	}
	/// <summary>
	/// Writes a label only for CONC, ROCKET and BHOP; for any other skill the previous text stays.
	/// The singular is used only at exactly one, so 0 gives "0 Concs Used".
	/// </summary>
	private void UpdateConsumedCount()
	{
		if( Globals.selectedSkill == MapSkillType.CONC)
            itemsConsumedCounter.text = _consumedCount +" Conc"+(_consumedCount != 1 ? "s" : "")+" Used";
        if (Globals.selectedSkill == MapSkillType.ROCKET)
            itemsConsumedCounter.text = _consumedCount + " Rocket" + (_consumedCount != 1 ? "s" : "") + " Used";
        if (Globals.selectedSkill == MapSkillType.BHOP)
            itemsConsumedCounter.text = _consumedCount + " Jump" + (_consumedCount != 1 ? "s" : "") + "";
    }

	[HideInInspector]
	private int _failCount = 0;
	public int failCount
	{
		get
		{ 
			return this._failCount;
		}
		set
		{
			this._failCount = value;
			UpdateFailCount();
		}
	}
	private void UpdateFailCount()
	{
		// For example 1 gives "1 Fail" and 0 gives "0 Fails".
		failCounter.text = _failCount + " Fail" + (_failCount != 1 ? "s" : "");
	}

	/// <summary>
	/// Records each jump and its fail count alongside the visible history rows.
	/// </summary>
	private List<JumpHistory>	jumpHistory = new List<JumpHistory>();

	private class JumpHistory {
		public JumpHistory( int j, int f)
		{
			jump = j;
			fails = f;
		}
		public int jump;
		public int fails;
	}
	void Start()
	{
		// The template row is hidden so only its clones appear in the list.
		prefabJumpListEntry.SetActive( false);

		ready.text = string.Empty;
        
        GameEventManager.actionTeleportToHUB += delegate(CPMPlayer ply)
        {
            gameObject.SetActive( true );

            jumpCounter.gameObject.SetActive( false);
            failCounter.gameObject.SetActive( false);
            jumpTimer.gameObject.SetActive( false);
            itemsConsumedCounter.gameObject.SetActive( false);
        };

		GameEventManager.actionCompleteJump += delegate(CPMPlayer ply) 
		{
			jumpCounter.gameObject.SetActive( false);
			failCounter.gameObject.SetActive( false);
			jumpTimer.gameObject.SetActive( false);
			itemsConsumedCounter.gameObject.SetActive( false);
		};
		GameEventManager.actionTeleportToJump += delegate(CPMPlayer ply, int jump) 
		{
			// Entering a jump zeroes savedJumpTime so the timer runs live again from this moment,
			// and resets fails and items used.
			gameObject.SetActive( true );
			
			savedJumpTime = 0.0f;
			jumpStartTime = Time.time;
			failCount = 0;
			consumedCount = 0;
			jumpNumber = jump;

			jumpCounter.gameObject.SetActive( true);
			failCounter.gameObject.SetActive( true);
			jumpTimer.gameObject.SetActive( true);
			itemsConsumedCounter.gameObject.SetActive( true);
		};

        // Freezes the player behind a one-second "Ready", unfreezes on "Go!", and clears the text
        // at 1.6 seconds.
        GameEventManager.onJumpStartedEvent += delegate()
        {
            GameEventManager.actionSetPlayerFrozen(true);
            ready.text = "Ready";
            CInvoker.InvokeDelayed(new Invokable(() =>
            {
                ready.text = "Go!";
                GameEventManager.actionSetPlayerFrozen(false);
            }), 1.0f, string.Empty);
            CInvoker.InvokeDelayed(new Invokable(() =>
            {
                ready.text = string.Empty;
            }), 1.6f, string.Empty);
        };

        GameEventManager.actionSimulatorStartRecord += delegate
        {
            jumpTimer.gameObject.SetActive(true);
            jumpStartTime = Time.time;
            savedJumpTime = 0.0f;
        };

		GameEventManager.actionShowTutorialScreen += delegate (string screen)
		{
			jumpTimer.gameObject.SetActive(false);
		};

		GameEventManager.actionShowJumpCompleteOverlay += delegate (string msg, GameEventManager.EmptyMessage callback) 
		{
			// Storing the time here freezes the displayed timer at completion, because a non-zero
			// savedJumpTime is returned as is.
			savedJumpTime = GetJumpTimeInSeconds();
		};

		GameEventManager.actionFailJump += delegate(CPMPlayer ply)
		{
			// A fail restarts the timer from now and resets items used, but fails keep
			// accumulating.
			failCount++;
			jumpStartTime = Time.time;
			consumedCount = 0;
		};

		GameEventManager.onConsumeItem += delegate
		{
			consumedCount++;
		};


		GameEventManager.onMapLoadedEvent += delegate()
		{
			jumpCounter.gameObject.SetActive( false);
			failCounter.gameObject.SetActive( false);
			jumpTimer.gameObject.SetActive( false);
			itemsConsumedCounter.gameObject.SetActive( false);
		};

        GameEventManager.onSetConcsEvent += delegate (CPMPlayer ply, int amount)
        {
            SetConcCount(amount);
        };

        // Rocket counts share the conc counter; onSelectSkillType decides whether the conc icon is
        // shown with it.
        GameEventManager.onSetRocketsEvent += delegate (CPMPlayer ply, int amount)
        {
            SetConcCount(amount);
        };

        GameEventManager.actionReturnToMainMenu += delegate
        {
           gameObject.SetActive( false ); // hide hud on main menu
        };

		GameEventManager.actionSetHUDVisible += delegate(bool b) {
			gameObject.SetActive( b);
		};

        GameEventManager.onSelectSkillType += delegate
        {
            // CONC shows icon and count, ROCKET only the count, BHOP and CLIMB neither.
            if( Globals.selectedSkill == MapSkillType.CONC)
            {
                concDisplayIcon.enabled = true;
                concCounter.enabled = true;
            }
            if( Globals.selectedSkill == MapSkillType.ROCKET)
            {
                concDisplayIcon.enabled = false;
                concCounter.enabled = true;
            }
            if( (Globals.selectedSkill == MapSkillType.BHOP) || (Globals.selectedSkill == MapSkillType.CLIMB))
            {
                concDisplayIcon.enabled = false;
                concCounter.enabled = false;
            }
        };

        // The handlers are already subscribed, so later events can reactivate the hidden HUD.
        gameObject.SetActive( false ); // start hidden
	}

	void Update()
	{
        // Redrawn every frame so the live timer keeps moving.
        jumpTimer.text = GetFormattedJumpTimeString();
    }

	/// <summary>
	/// Clones the template into its parent, turns literal \n sequences into line breaks, plays the
	/// intro animation and, after delay seconds (4 by default), the outro; the clone is not
	/// destroyed here.
	/// </summary>
	public void AddCenterMessage( string text, float delay = 4.0f)
	{
		var msg = Instantiate(prefabCenterMessage);
		msg.SetActive(true);
		msg.transform.SetParent(prefabCenterMessage.transform.parent, false);

		msg.GetComponentInChildren<Text>().text = text.Replace("\\n", "\n");
		msg.GetComponent<Animator>().Play("UITextIn");

		CInvoker.InvokeDelayed(new Invokable(() =>
		{
			msg.GetComponent<Animator>().Play("UITextOut");
		}), delay, string.Empty);
	}

	public void SetConcCount( int c)
	{
		concCounter.text = c.ToString();
	}

	private void ClearJumpHistory()
	{
		// Removes every row cloned under the template's parent while keeping the template itself.
		foreach(Transform t in prefabJumpListEntry.transform.parent)
		{
			if(t != prefabJumpListEntry.transform)
			{
				Destroy( t.gameObject);
			}
		}
	}
	public void AddJumpHistory( int j, int f)
	{
		jumpHistory.Add( new JumpHistory( j, f));

		// Colours by fails: 0 green, 1 to 10 white, 11 to 20 yellow, over 20 red; for example 15
		// gives yellow.
		string color = "#ffffff";

		if( f == 0) color = "#00ff00";

		if( f > 10) color = "#ffff00";
		if( f > 20) color = "#ff0000";

		// Zero fails reads "Perfect", 1 reads "1 Fail", more are plural.
		string failMsg = f + " Fail" + (f>1 ? "s" : "");
		if( f == 0)
			failMsg = "Perfect";

		GameObject entry = Instantiate(prefabJumpListEntry);
		entry.transform.SetParent(prefabJumpListEntry.transform.parent);
		entry.SetActive(true);
		// Scale is reset because SetParent without false keeps the world transform and can change
		// local scale.
		entry.transform.localScale = Vector3.one;
		entry.GetComponent<Text>().text = "Jump " + j + " - <color="+color+">" +failMsg+ "</color>";

		// Forces the canvas layout to update now so the new row is laid out in this frame.
		Canvas.ForceUpdateCanvases();
	}

    // return the seconds elapsed since the jump started
    public float GetJumpTimeInSeconds()
    {
		// Zero means the jump is still running, so elapsed time is computed live; for example a
		// start at 10.0 and now 12.5 gives 2.5.
		if( savedJumpTime == 0.0f) 
			return Time.time - jumpStartTime;
		else
			return savedJumpTime;
    }

    public string GetFormattedJumpTimeString()
    {
        return Util.GetFormattedTimeString(GetJumpTimeInSeconds());
    }
    
}
