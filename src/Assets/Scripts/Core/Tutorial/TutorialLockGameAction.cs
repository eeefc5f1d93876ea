/// <summary>
/// Freezes the game during a tutorial step. Start locks the current level when Globals.Level is
/// set, disables dialogs and shows the Darken dialog. End undoes this by resuming the level,
/// re-enabling dialogs and removing Darken. CanStart always returns true.
/// </summary>
public class TutorialLockGameAction : BaseAction
{
   
    public TutorialLockGameAction()
    {
        Initialize();
    }
    
    public override void Initialize()
    {
    }

    public override void ActiveUpdate()
    {
    }

    public override bool Start()
    {
        base.Start();
        if(Globals.Level != null)
        {
            Game.Instance.CurrentLevel.Lock();
        }

        Logger.Log("Starting Tutorial Lock Game Action", Logger.Level.INFO, LogTag.Tutorials);
        
        DialogManager.Instance.DisableDialogs(string.Empty);
        DialogManager.Instance.Show("Darken");
        return true;
    }

    public override void End()
    {
        base.End();
        if(Globals.Level != null)
        {
            Game.Instance.CurrentLevel.Resume(false, false);
        }
        DialogManager.Instance.EnableDialogs();
        DialogManager.Instance.Remove("Darken");
    }

    public override bool CanStart()
    {
        return true;
    }
}
