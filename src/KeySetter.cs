/*
 * UI row that rebinds one key in GameInputManager.instance.binds, chosen by bind. Start shows the
 * current key, and BeginSetKey switches to listening mode. OnGUI then takes the next key or mouse
 * press, writes it to the matching field, saves the file and restores the labels. The nine options
 * match the non-reserved KeyBindings fields one to one, so adding an option needs a branch in both
 * Start and OnGUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeySetter : MonoBehaviour
{
	private void Start()
	{
		// Captured before BeginSetKey replaces the title with the prompt, so it can be restored
		// once a key is set.
		this.originalTitle = this.title.text;
		if (this.bind == KeySetter.KeyBindOption.KEY_FORWARD)
		{
			this.keyText.text = GameInputManager.instance.binds.keyForward.ToString();
		}
		if (this.bind == KeySetter.KeyBindOption.KEY_BACKWARD)
		{
			this.keyText.text = GameInputManager.instance.binds.keyBackward.ToString();
		}
		if (this.bind == KeySetter.KeyBindOption.KEY_LEFT)
		{
			this.keyText.text = GameInputManager.instance.binds.keyLeft.ToString();
		}
		if (this.bind == KeySetter.KeyBindOption.KEY_RIGHT)
		{
			this.keyText.text = GameInputManager.instance.binds.keyRight.ToString();
		}
		if (this.bind == KeySetter.KeyBindOption.KEY_JUMP)
		{
			this.keyText.text = GameInputManager.instance.binds.keyJump.ToString();
		}
		if (this.bind == KeySetter.KeyBindOption.KEY_JUMPALT)
		{
			this.keyText.text = GameInputManager.instance.binds.keyJump2.ToString();
		}
		if (this.bind == KeySetter.KeyBindOption.KEY_SHOOT)
		{
			this.keyText.text = GameInputManager.instance.binds.keyShoot.ToString();
		}
		if (this.bind == KeySetter.KeyBindOption.KEY_SHOOTALT)
		{
			this.keyText.text = GameInputManager.instance.binds.keyShoot2.ToString();
		}
		if (this.bind == KeySetter.KeyBindOption.KEY_CROUCH)
		{
			this.keyText.text = GameInputManager.instance.binds.keyCrouch.ToString();
		}
	}

	public void BeginSetKey()
	{
		this.settingKey = true;
		this.title.text = "PRESS A KEY:";
		// Marks listening by wrapping the shown key, so "W" becomes "<W>" until a new key replaces
		// the text.
		this.keyText.text = "<" + this.keyText.text + ">";
	}

	private void OnGUI()
	{
		if (this.settingKey)
		{
			// OnGUI runs once per GUI event, so several events can be examined in one frame while
			// settingKey is true.
			Event current = Event.current;
			// Mouse releases are ignored, so a mouse button binds on an event other than its
			// release.
			if (current.type == EventType.MouseUp)
			{
				return;
			}
			// Mouse events carry KeyCode.None, so the button index is turned into its MouseN code:
			// button 1 becomes Mouse1. Buttons above 6 keep None and are skipped below.
			if (current.isMouse && current.button == 0)
			{
				current.keyCode = KeyCode.Mouse0;
			}
			if (current.isMouse && current.button == 1)
			{
				current.keyCode = KeyCode.Mouse1;
			}
			if (current.isMouse && current.button == 2)
			{
				current.keyCode = KeyCode.Mouse2;
			}
			if (current.isMouse && current.button == 3)
			{
				current.keyCode = KeyCode.Mouse3;
			}
			if (current.isMouse && current.button == 4)
			{
				current.keyCode = KeyCode.Mouse4;
			}
			if (current.isMouse && current.button == 5)
			{
				current.keyCode = KeyCode.Mouse5;
			}
			if (current.isMouse && current.button == 6)
			{
				current.keyCode = KeyCode.Mouse6;
			}
			// Events whose keyCode is still None are skipped; the first event with a real code
			// ends listening.
			if ((current.isKey || current.isMouse) && current.keyCode != KeyCode.None)
			{
				Debug.Log("Detected key code: " + current.keyCode);
				if (this.bind == KeySetter.KeyBindOption.KEY_FORWARD)
				{
					GameInputManager.instance.binds.keyForward = current.keyCode;
				}
				if (this.bind == KeySetter.KeyBindOption.KEY_BACKWARD)
				{
					GameInputManager.instance.binds.keyBackward = current.keyCode;
				}
				if (this.bind == KeySetter.KeyBindOption.KEY_LEFT)
				{
					GameInputManager.instance.binds.keyLeft = current.keyCode;
				}
				if (this.bind == KeySetter.KeyBindOption.KEY_RIGHT)
				{
					GameInputManager.instance.binds.keyRight = current.keyCode;
				}
				if (this.bind == KeySetter.KeyBindOption.KEY_JUMP)
				{
					GameInputManager.instance.binds.keyJump = current.keyCode;
				}
				if (this.bind == KeySetter.KeyBindOption.KEY_JUMPALT)
				{
					GameInputManager.instance.binds.keyJump2 = current.keyCode;
				}
				if (this.bind == KeySetter.KeyBindOption.KEY_SHOOT)
				{
					GameInputManager.instance.binds.keyShoot = current.keyCode;
				}
				if (this.bind == KeySetter.KeyBindOption.KEY_SHOOTALT)
				{
					GameInputManager.instance.binds.keyShoot2 = current.keyCode;
				}
				if (this.bind == KeySetter.KeyBindOption.KEY_CROUCH)
				{
					GameInputManager.instance.binds.keyCrouch = current.keyCode;
				}
				// Saved on every change, so the new binding persists at once.
				GameInputManager.instance.Save();
				this.keyText.text = current.keyCode.ToString();
				this.title.text = this.originalTitle;
				// Clearing the flag stops later events in the same frame from overwriting the
				// binding just set.
				this.settingKey = false;
			}
		}
	}

	public KeySetter.KeyBindOption bind;

	public Text title;

	public Text keyText;

	private bool settingKey;

	private string originalTitle;

	public enum KeyBindOption
	{
		KEY_FORWARD,
		KEY_BACKWARD,
		KEY_LEFT,
		KEY_RIGHT,
		KEY_JUMP,
		KEY_JUMPALT,
		KEY_SHOOT,
		KEY_SHOOTALT,
		KEY_CROUCH
	}
}
