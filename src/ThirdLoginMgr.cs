/// <summary>
/// The third-party sign-in services (Facebook, the platform game center): set up once when the
/// game starts, and the game center sign-in offered once the player has finished the first
/// tutorial stage.
/// </summary>
public class ThirdLoginMgr
{
    private static ThirdLoginMgr instance_;

    private bool initialized_;

    public static ThirdLoginMgr Instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new ThirdLoginMgr();
            }
            return instance_;
        }
    }

    public bool initialized
    {
        get { return initialized_; }
    }

    /// <summary>Hooks the sign-in services up to their managers.</summary>
    public void Intialize()
    {
        KBFacebookMgr.Instance.Hook();
        KBGameCenterMgr.Instance.gameCenter.actionHandler = KBGameCenterMgr.Instance;
        initialized_ = true;
    }

    /// <summary>The first tutorial stage is done: try the automatic game center sign-in.</summary>
    public void OnFinishFTE()
    {
        KBGameCenterMgr.Instance.OnLoginSucess(true);
    }
}
