/*
 * Darkens the screen around the on-screen quote for a tutorial step, while the level is locked and
 * dialogs are disabled. Start always locks the level and disables dialogs. Only the "GameQuote"
 * argument builds the mask: a GameObject sized to the quote frame that carries a mask component,
 * plus a large translucent black child sprite. End resumes the level, re-enables dialogs, destroys
 * the mask object together with its child and switches the tutorial camera off, calling base.End
 * last.
 */
using UnityEngine;

public class TutorialAreaHighlightAction : BaseAction
{
    private GameObject target;
    private string mType;

    public TutorialAreaHighlightAction(string args)
    {
        mType = args;
        Initialize();
    }

    public override void Initialize() {}
    public override void ActiveUpdate() {}

    public override bool Start()
    {
        base.Start();
        // The lock is skipped when no level is loaded, and End makes the matching null check
        // before resuming.
        if (Game.Instance.CurrentLevel != null)
           Game.Instance.CurrentLevel.Lock();
        Logger.Log("Starting Tutorial Area Highlight Action", Logger.Level.WARNING, LogTag.Tutorials);
        DialogManager.Instance.DisableDialogs(string.Empty);

        // Any other argument value leaves only the lock and the disabled dialogs in place, and
        // target stays null.
        if (mType == "GameQuote")
        {
            ShowQuoteMask();
        }

        return true;
    }

    private void ShowQuoteMask()
    {
        Logger.Log("QUOTE AREA MASK!!!");
        Game.Instance.Tutorials.CameraSwitch(true);


        Rect quoteFrame = Game.Instance.CurrentLevel.Quote.GameQuoteType.Frame;

        target = new GameObject ("SpriteMask");
		target.layer = 11;
		target.transform.SetParent (SceneManager.Instance.GetParentObject ().transform, false);

        Vector2 pos = Game.Instance.CurrentLevel.Quote.GameQuoteType.WorldPos;

        target.transform.position = new Vector3(pos.x, pos.y, 0);

        // The frame is padded by 0.2 in width and 0.3 in height. Example: a 4 by 1 quote frame
        // gives a scale of 4.2 by 1.3.
        target.transform.localScale = new Vector3(quoteFrame.width + .2f, quoteFrame.height + .3f, 1f);

        var mask = target.AddComponent<SpriteMask> ();
        mask.type = SpriteMask.Type.Sprite;
        mask.sprite = ResourceManager.GetSprite("White_bg");
        mask.size = new Vector2(1f, 1f);
        mask.inverted = true;

        // The mask object's renderer is set to sorting order 900, below the child sprite's 1000,
        // so the dark overlay draws above it.
        var renderer = target.GetComponent<SpriteRenderer> ();
		renderer.sortingOrder = 900;

        Sprite whiteSprite = ResourceManager.GetSprite("White_bg");
        AttachSprite(whiteSprite, new Vector2(0, 0)).sortingOrder = 1000;
    }

    SpriteRenderer AttachSprite(Sprite sprite, Vector2 position)
    {
        var child = new GameObject(sprite.name);
        child.layer = 11;
        child.transform.parent = target.transform;
        child.transform.localPosition = position;
        var childRenderer = child.AddComponent<SpriteRenderer>();
        childRenderer.sprite = sprite;
        childRenderer.color = new Color (0,0,0,0.75f);
        // Local scale multiplies with the parent's scale. Under a mask scaled 4.2 by 1.3, this
        // child spans 105 by 32.5 units, at 75% black.
        child.transform.localScale = new Vector3(25f,25f,1);
        return childRenderer;
    }

    public override void End()
    {
        if (Game.Instance.CurrentLevel != null)
            Game.Instance.CurrentLevel.Resume(false, false);

        DialogManager.Instance.EnableDialogs();

        // Destroying target also destroys the child sprite that AttachSprite parented under it.
        Object.Destroy(target);
        Game.Instance.Tutorials.CameraSwitch(false);

        base.End();
    }

    public override bool CanStart()
    {
        return true;
    }
}
