/*
 * Sets which skill buttons are clickable each time the menu is enabled. When a skill is picked, it
 * records the choice and raises the selection event, then swaps to the single-player menu when not
 * in multiplayer.
 */
using System;
using ConcGame;
using UnityEngine;
using UnityEngine.UI;

public class SelectSkillMenu : MonoBehaviour
{

    public Button concButton;
    public Button rocketButton;
    public Button bhopButton;
    public GameObject selectSkillMenu;
    public GameObject singlePlayerMenu;

    public void Show() 
    {
        gameObject.SetActive(true);
    }

    void OnEnable() 
    {
        SetButtons();
    }

    void SetButtons()
    {
        // In multiplayer only skills listed in the current map's supported skills stay clickable;
        // offline, all three are.
        if (ConcGame.Globals.isMultiplayer)
        {
            concButton.interactable = ConcGame.Globals.mapInfo.supportedSkills.Contains(MapSkillType.CONC); 
            rocketButton.interactable = ConcGame.Globals.mapInfo.supportedSkills.Contains(MapSkillType.ROCKET); 
            bhopButton.interactable = ConcGame.Globals.mapInfo.supportedSkills.Contains(MapSkillType.BHOP); 
        }
        else
        {
            concButton.interactable = true; 
            rocketButton.interactable = true; 
            bhopButton.interactable = true; 
        }
    }

    /// <summary>
    /// Any string other than rocket or bhop, including null, falls back to CONC.
    /// </summary>
    public void SetSkillType( string skillType )
    {
        MapSkillType selectedSkill = MapSkillType.CONC;
        if ( skillType == "rocket" )
            selectedSkill = MapSkillType.ROCKET;
        if ( skillType == "bhop" )
            selectedSkill = MapSkillType.BHOP;
        
        // Set before the event so handlers invoked here already see the new choice.
        Globals.selectedSkill = selectedSkill;
        GameEventManager.onSelectSkillType.Invoke();
        
        selectSkillMenu.SetActive(false);
        // In multiplayer no follow-up menu is opened here.
        if ( ! Globals.isMultiplayer)
            singlePlayerMenu.SetActive(true);
    }
}
