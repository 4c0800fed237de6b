/*
 * Redeems coupon codes typed into a UI label, checking them against a table that is loaded from
 * the "CSV/Coupon" resource in Awake. Check_Coupon_UniCode first rejects any code already saved in
 * ES2 under "CouponCode_" plus the code. It then scans the table's "Code" column. A match goes to
 * OK_Code and a miss writes an error word into the same label. OK_Code runs GiveReward for three
 * reward slots, where each slot adds to the stored Cash or Gold total or marks a character as
 * owned. It then shows the reward display and saves the code, so a later attempt on this storage
 * is reported as used.
 */
using UnityEngine;
using System.Collections.Generic;

public class Coupon : MonoBehaviour
{
    //싱글톤
    public static Coupon Instance;
    /// <summary>
    /// One dictionary per table row, keyed by column name; GiveReward casts "Reward_N_Name" to
    /// string and, for Cash or Gold, "Reward_N_Amount" to int.
    /// </summary>
    public List<Dictionary<string,object>> CouponCSV;

    private UIInput uiinput;

    public GameObject CouponInput_Pop;
    public GameObject CouponReward_Display;
    public GameObject InputBox;
    /// <summary>
    /// Holds the typed code and is also overwritten with "WrongCode" or "UsedCode" messages.
    /// </summary>
    public UILabel CouponCodeTextUI;
    public string CouponText;

    /// <summary>
    /// Slot objects shown or hidden per reward; for character rewards their UISprite is swapped.
    /// </summary>
    public GameObject Reward_1_Amount_Ob;
    public GameObject Reward_2_Amount_Ob;
    public GameObject Reward_3_Amount_Ob;

    public UILabel Reward_1_Amount_T;
    public UILabel Reward_2_Amount_T;
    public UILabel Reward_3_Amount_T;

    public GameObject Coupon_Button;

    void Awake ()
    {
        Instance = this;

        // The table must be loaded before any check, since Check_Coupon_UniCode indexes CouponCSV
        // directly.
        Parse_CSV();
    }

    public void Parse_CSV()
    {
        CouponCSV = CSVReader.Read ("CSV/Coupon");
    }

    public void Check_Coupon()
    {
        CouponText = CouponCodeTextUI.text;
        
        // Check_Coupon_UniCode reads the label again itself, so the assignment above is repeated
        // there.
        Check_Coupon_UniCode ();
       
    }
    
    public void Check_Coupon_UniCode()
    {
        CouponText = CouponCodeTextUI.text;
        
        // The used-code test runs before the table search, so a redeemed code reports UsedCode
        // even while it is still listed.
        if(ES2.Exists ("CouponCode_" + CouponText))
        {
            Show_UsedCode();
            return;
        }
        
        // Linear scan with exact, case-sensitive comparison; the first matching row wins and later
        // duplicates are ignored.
        for(int i = 0; CouponCSV.Count > i; i++)
        {
            if(CouponText == (string)CouponCSV[i]["Code"])
            {
                OK_Code(i);
                return;
            }
        }
        
        Show_WrongCode();
    }

    public void OK_Code(int i)
    {
        // All three slots are processed each time, so an empty slot hides the display left over
        // from an earlier coupon.
        GiveReward(1,i,"Reward_1_Name","Reward_1_Amount");
        GiveReward(2,i,"Reward_2_Name","Reward_2_Amount");
        GiveReward(3,i,"Reward_3_Name","Reward_3_Amount");

        //Close Input
        UI_OutGame.Instance.Close_PopUp();
        UI_OutGame.Instance.BackGroundButton_Popup.SetActive(true);

        CouponReward_Display.SetActive (true);

        
        // The key uses CouponText as set in Check_Coupon_UniCode; saving after the rewards marks
        // the code as spent.
        ES2.Save (true, "CouponCode_"+CouponText);

        UI_OutGame.Instance.Status_Ini ();
    }

    /// <summary>
    /// RewardOrder picks display slot 1 to 3; other values still grant the reward but change no
    /// display. Example: name "Gold", amount 500, stored Gold 1200 gives a saved Gold of 1700 and
    /// label "500".
    /// </summary>
    public void GiveReward(int RewardOrder,int i, string CsvColumnName, string CsvColumnAmount)
    {
        if((string)CouponCSV[i][CsvColumnName] != string.Empty)
        {
            //give
            if((string)CouponCSV[i][CsvColumnName] == "Cash" || (string)CouponCSV[i][CsvColumnName] == "Gold")
            {
                // The reward name itself is the storage key for the running Cash or Gold total.
                int CashorGold = ES2.Load<int>((string)CouponCSV[i][CsvColumnName]);
                CashorGold += (int)CouponCSV[i][CsvColumnAmount];
                ES2.Save (CashorGold,(string)CouponCSV[i][CsvColumnName]);
            }
            else
            {
                // Any other non-empty name is treated as a character, so a name X sets key
                // "Human_OwnX" to true.
                ES2.Save (true,"Human_Own"+(string)CouponCSV[i][CsvColumnName]);
            }
            
            //Display
            if(RewardOrder ==1)
            {
                Reward_1_Amount_Ob.SetActive (true);

                if((string)CouponCSV[i][CsvColumnName] == "Cash" || (string)CouponCSV[i][CsvColumnName] == "Gold")
                {
                    Reward_1_Amount_T.text = string.Format ("{0}", (int)CouponCSV[i][CsvColumnAmount]) ;
                }
                else
                {
                    // Character rewards show sprite "Character" plus the name and blank the amount
                    // text.
                    Reward_1_Amount_Ob.GetComponent<UISprite>().spriteName = "Character"+(string)CouponCSV[i][CsvColumnName];
                    Reward_1_Amount_T.text = string.Empty;
                }
            }
            else if(RewardOrder == 2)
            {
                Reward_2_Amount_Ob.SetActive (true);

                if((string)CouponCSV[i][CsvColumnName] == "Cash" || (string)CouponCSV[i][CsvColumnName] == "Gold")
                {
                    Reward_2_Amount_T.text = string.Format ("{0}", (int)CouponCSV[i][CsvColumnAmount]) ;
                }
                else
                {
                    Reward_2_Amount_Ob.GetComponent<UISprite>().spriteName = "Character"+(string)CouponCSV[i][CsvColumnName];
                    Reward_2_Amount_T.text = string.Empty;
                }
            }
            else if(RewardOrder == 3)
            {
                Reward_3_Amount_Ob.SetActive (true);

                if((string)CouponCSV[i][CsvColumnName] == "Cash" || (string)CouponCSV[i][CsvColumnName] == "Gold")
                {
                    Reward_3_Amount_T.text = string.Format ("{0}", (int)CouponCSV[i][CsvColumnAmount]) ;
                }
                else
                {
                    Reward_3_Amount_Ob.GetComponent<UISprite>().spriteName = "Character"+(string)CouponCSV[i][CsvColumnName];
                    Reward_3_Amount_T.text = string.Empty;
                }
            }
        }
        else
        {
            //Display Off
            if(RewardOrder == 1)
            {
                // An empty name column grants nothing and hides this slot.
                Reward_1_Amount_Ob.SetActive (false);
                Reward_1_Amount_T.text = string.Empty;
            }
            else if(RewardOrder == 2)
            {
                Reward_2_Amount_Ob.SetActive (false);
                Reward_2_Amount_T.text = string.Empty;
            }
            else if(RewardOrder == 3)
            {
                Reward_3_Amount_Ob.SetActive (false);
                Reward_3_Amount_T.text = string.Empty;
            }
        }
    }
    
    public void Show_WrongCode()
    {
        // The message replaces the typed code in the input label itself.
        CouponCodeTextUI.text = "WrongCode";
    }
    
    public void Show_UsedCode()
    {
        CouponCodeTextUI.text = "UsedCode";
    }

    public void Show_CouponInputPopUp()
    {
        UI_OutGame.Instance.Close_PopUp ();

        UI_OutGame.Instance.BackGroundButton_Popup.SetActive (true);

        CouponInput_Pop.SetActive (true);
    }

   
}
