/*
 * Creates the popups from parallel serialized key and prefab arrays, then tracks the visible ones
 * in a stack. LoadAsyncCoroutine must finish before ShowPopUp, HidePopUp or GetPopUp can find a
 * type, and until then they only log. Each shown popup is pushed, placed at a z depth that matches
 * its stack position, and subscribed to OnPopUpHidden. When the popup reports that it is hidden,
 * PopUpHiddenHandler removes it and restores the popup below it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PopUpManager : MonoSingleton<PopUpManager>
{
    public enum PopUpType
    {
        MENU = 1,

        SETTINGS = 2,
        ACHIEVEMENTS = 3,
        EVOLUTIONS = 4,
        CRYSTAL = 5,
        STATISTICS = 6,
        CREDITS = 7,
        HELP = 8,
        FOLLOW_US = 9,
        PLAYER_CREATURE_DETAILS = 10,
        AUTO_CREATURE_DETAILS = 11,
        POWERUP_DETAILS = 12,
        ARTIFACT_DETAILS = 13,
        PRESTIGE = 14,
        DAILY_DUNGEON = 15,
        NOT_ENOUGH_GEM = 16,
        DAILY_DUNGEON_REWARD = 17,
        OFFLINE_GOLD = 18,
        MONSTER_GOLD_BOOST = 19,
        FAIRY_AD = 20,
        GENERAL_MESSAGE = 21,
        WELCOME_MESSAGE = 22,
        RATE_APP = 23,
        RESTART = 24,
        CHANGE_ACCOUNT = 25,
        ERROR = 26,
        FAIRY_OFFER = 27,
        INTERNET_REQUIRED = 28,
        TOURNAMENT = 29,
        FAIRY_OFFER_SPECIAL = 30,

        FAIRY_OFFER_CHARGER_CRAB = 31,
        FAIRY_OFFER_IAP_DISCOUNT = 32,
        FAIRY_OFFER_IAP_BUNDLE = 33,
        FAIRY_OFFER_CLAW_OF_MIDAS = 34,
        
        SPECIAL_CREATURE_DETAILS = 35,
        EVMEVAN_CRAB_LIMITED_OFFER = 36,

        RESTORE_SUCCESSFUL = 37,
        GIFT = 38
    }

    [HideInInspector]
    public PopUpType[] popUpListKeys;

    [HideInInspector]
    public PopUp[] popUpListValues;

    [HideInInspector]
    public PopUpType[] initOrderList;

    public int StackCount { get { return popUpStack.Count; } }

    Dictionary<PopUpType, PopUp> popUpList = new Dictionary<PopUpType, PopUp>();
    List<PopUp> popUpStack = new List<PopUp>();

    public Transform popUpContainer;

    //Z-Offset

    public float zOrderGap = 50.0f;

    override protected void init()
    {
        base.init();

    }

    /// <summary>
    /// Assign our popup in order of scene's dictionary to their dictionaries
    /// </summary>
    public System.Collections.IEnumerator LoadAsyncCoroutine()
    {
        init();

        // Keys and prefabs are paired by index. HasIndex skips keys that have no prefab, and a
        // repeated key makes Add throw. Waiting one frame after each instantiation spreads the
        // creation cost across frames.
        for (var i = 0; i < popUpListKeys.Length; i++)
        {
            if (popUpListValues.HasIndex(i) && popUpListValues[i] != null)
            {
                PopUp newPopUp = Instantiate<PopUp>(popUpListValues[i]);
                newPopUp.gameObject.SetActive(false);
                newPopUp.transform.SetParent(popUpContainer);
                popUpList.Add(popUpListKeys[i], newPopUp);
                yield return null;
            }
        }

        // Only the types listed in initOrderList get Init, in list order. Each is deactivated
        // again afterwards so that it starts hidden.
        for (var i = 0; i < initOrderList.Length; i++)
        {
            if (popUpList.ContainsKey(initOrderList[i]))
            {
                popUpList[initOrderList[i]].Init();
                popUpList[initOrderList[i]].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Call a popup to show
    /// </summary>
    /// <param name="popUpType"> the popup we need to show in dictionary</param>
    public void ShowPopUp(PopUpType popUpType)
    {
        if (popUpList.ContainsKey(popUpType))
        {
            var popUp = popUpList[popUpType];
            // A popup already on the stack is not pushed again and is not repositioned or reshown.
            if (PushToStack(popUp))
            {
                // Depth grows in steps of zOrderGap. For example, the third popup on the stack
                // with a gap of 50 sits at z = -(3 - 1) * 50 = -100.
                popUp.transform.SetLocalPositionZ(-(popUpStack.Count - 1) * (zOrderGap));
                popUp.ShowPopUp();
            }
        }
        else
        {
            Debug.LogFormat("PopUpType [{0}] not initialized.", popUpType.ToString());
        }
    }

    /// <summary>
    /// Call a popup to hide
    /// </summary>
    /// <param name="popUpType"> the popup we need to hide in dictionary</param>
    public void HidePopUp(PopUpType popUpType)
    {
        if (popUpList.ContainsKey(popUpType))
        {
            // Only triggers the popup's own hide. Removal from the stack happens later, when the
            // popup raises OnPopUpHidden.
            if (popUpStack.Contains(popUpList[popUpType]))
            {
                popUpList[popUpType].HidePopUp();
            }
        }
        else
        {
            Debug.LogFormat("PopUpType [{0}] not initialized.", popUpType.ToString());
        }
    }

    public PopUp GetPopUp(PopUpType popUpType)
    {
        if (popUpList.ContainsKey(popUpType))
        {
            return popUpList[popUpType];
        }

        Debug.LogFormat("PopUpType [{0}] not initialized.", popUpType.ToString());

        return null;
    }

    /// <summary>
    /// Add a popup to show stack (can override)
    /// </summary>
    /// <param name="popUp">the popup we need to add</param>
    /// <returns></returns>
    public bool PushToStack(PopUp popUp)
    {
        if (popUpStack.Contains(popUp) == false)
        {
            //send the hidden popup to back
            if (popUp.willMinimizeBelow && popUpStack.Count > 0 && popUpStack[popUpStack.Count - 1].canMinimize)
            {
                popUpStack[popUpStack.Count - 1].SendToBack();
            }
            popUpStack.Add(popUp);
            // Paired with the unsubscribe in RemovePopUpFromStack, so the handler is attached once
            // for each stay on the stack.
            popUp.OnPopUpHidden += PopUpHiddenHandler;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pop popup from showing stack 
    /// </summary>
    /// <returns></returns>
    public PopUp PopFromStack()
    {
        if (popUpStack.Count > 0)
        {
            var topPopUp = popUpStack[popUpStack.Count - 1];

            // Removes the top popup without hiding it, leaving any visual hiding to the caller.
            if (RemovePopUpFromStack(topPopUp))
            {
                return topPopUp;
            }

            return null;
        }

        return null;
    }

    /// <summary>
    /// Peek the highest popup in the showing  stack (don't pop)
    /// </summary>
    /// <returns></returns>
    public PopUp PeekStack()
    {
        if (popUpStack.Count > 0)
        {
            return popUpStack[popUpStack.Count - 1];
        }

        return null;
    }

    /// <summary>
    /// Force remove popup from stack (usually by the popup itself)
    /// </summary>
    /// <param name="popUp">the popup to be removed</param>
    /// <returns></returns>
    public bool RemovePopUpFromStack(PopUp popUp)
    {
        if (popUpStack.Contains(popUp))
        {
            popUpStack.Remove(popUp);
            // Mirrors the check in PushToStack, using the removed popup's flag and the new top's,
            // so a popup that was minimized earlier comes back to the front.
            if (popUp.willMinimizeBelow && popUpStack.Count > 0 && popUpStack[popUpStack.Count - 1].canMinimize)
            {
                popUpStack[popUpStack.Count - 1].BringToFront();
            }
            popUp.OnPopUpHidden -= PopUpHiddenHandler;
            return true;
        }

        return false;
    }

    void PopUpHiddenHandler(PopUp popUp)
    {
        RemovePopUpFromStack(popUp);
    }
    
}
