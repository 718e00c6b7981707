/*
 * Opens the native text input over a UI panel for typing chat. Start fixes the input options once.
 * Each OnClick converts the panel's current size and position to device units and opens the input
 * for target. While marked disconnected, taps do nothing.
 */
using UnityEngine;
using PrivetorLab.NewInput;
using PrivetorLab.Core;
using PrivetorLab.Util;


using FC.UI;

public class ChatIOSInput : MonoBehaviour
{
    private const float heightBias = 2.0f;
    public UILabel label;
    public UIPanel panel;
    
    public IKInputTarget target;
    public KInputParameter inputP = new KInputParameter();

    public string firstShowStr = string.Empty ;
    private bool isConnected = true;
    
    void Start()
    {
        inputP.clearAfterClickDone = true;
        inputP.finishWhileTouchOut = true;
        inputP.finishWhileClickDone = false;
        
        inputP.maxChars = 140;

        inputP.inputAction = KIMAction.U_ActionSend_4;
        inputP.keepKeyboardDistance = KPlatform.px2dip( (int)(3.0f * UIScreen.PixelDensity)  ) ;
    }
    
    public void OnClick()
    {
        if (!isConnected)
            return;

        Vector3 pos = panel.UIToWorldPoint(Vector2.zero);
        KDebug.Log("ChatIOSInput Click {0}",pos);
        
        // Panel units times pixel density give pixels, and px2dip turns those into
        // device-independent units; heightBias is added to the height before scaling.
        inputP.width = (int) KPlatform.px2dip( (int)(panel.size.x * UIScreen.PixelDensity) );
        inputP.height = (int) KPlatform.px2dip( (int)((panel.size.y + heightBias)* UIScreen.PixelDensity) );
        
		inputP.x = (int) KPlatform.px2dip( (int)(panel.position.x * UIScreen.PixelDensity) );
        // y is offset by 1024 and is not multiplied by pixel density before conversion.
        inputP.y = (int) KPlatform.px2dip( (int)(panel.position.y) + 1024 );
        
        inputP.text = firstShowStr ;

        KInputMgr.openInput(target, inputP);
    }

    /// <summary>
    /// Lets the owner block the input while the connection is down.
    /// </summary>
    public void NotifyConnectedStatus(bool isConnected)
    {
        this.isConnected = isConnected;
    }
}
