
/*
 * Holds the settings of a confirm dialog: texts, shown buttons, which buttons pop it, price, lock
 * state, and a callback told whether OK was chosen.
 */
using FC.UI;
public class ConfirmDialogeData
{
    public string title;
    public string description;
    public ButtonFlag buttonFlag;
    public ButtonFlag popFlag = ButtonFlag.All;
    public ConfirmCallBack confirmCallBack;
    public delegate void ConfirmCallBack(bool ok);
    public bool showBackground = false;
    public int prices = 0;
    public bool locked = false;
    
    /// <summary>
    /// Confirm dialogue flags.
    /// </summary>
    public enum ButtonFlag
    {
        None = 0x00,        // 无按钮
        OK = 0x01,            // OK按钮
        Cancel = 0x10,      // 取消按钮
        Buy = 0x100,            //购买按钮
        /// <summary>
        /// Combined flags are ORs of the single ones: 0x01 | 0x10 = 0x11.
        /// </summary>
        Both = 0x11,        // OK和取消按钮
        All = 0x111,        //OK、取消和购买按钮
    }
    
    public ConfirmDialogeData() {}

    public ConfirmDialogeData(string description, string title = "", 
        ButtonFlag buttonFlag = ButtonFlag.Both, ConfirmCallBack callBack = null,bool showBg = false, int price = 0)
    {
        this.description = description;
        this.title = title;
        this.buttonFlag = buttonFlag;
        this.confirmCallBack = callBack;
        this.showBackground = showBg;
        this.prices = price;
    }
    
    /// <summary>
    /// Whether to pop the confirm dialogue with the specified button.
    /// </summary>
    public bool ShouldPop(ButtonFlag flag)
    {
        // Tests the bit masks: with popFlag OK (0x01), ShouldPop(Cancel) computes 0x10 & 0x01 = 0
        // and returns false; with the default All, every single flag pops.
        return (flag & popFlag) > 0;
    }
    
}
