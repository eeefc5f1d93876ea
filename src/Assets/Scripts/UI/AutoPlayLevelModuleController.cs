using UnityEngine;
using UnityEngine.UI;

public class AutoPlayLevelModuleController : DialogController
{
    public Text LevelOrder;
    public Text LevelId;
    public Text LevelName;

    public int PlayCount {get; set;}
    
    public RectTransform Rect;

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void SetUp(long id, int order)
    {
        LevelOrder.text = order.ToString();
        LevelId.text = id.ToString();
        LevelName.text = Game.Instance.GetLevelDataByID(id).Name;

        PlayCount = 0;

        Rect.anchoredPosition = new Vector2(0, order * -35);
    }
}
