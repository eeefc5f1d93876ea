/*
 * Removes a cactus tile from the board. When the level has a cactus objective, it plays a bloom
 * cue, spawns the collection effect at the tile and hides the tile. The effect then calls
 * EndBloom, which destroys the tile and ends the action 0.25 s later. Otherwise the tile is
 * tweened down for 0.35 s and then destroyed, and the action ends. Start returns true on both
 * paths, and completion is signalled only through End.
 */
using UnityEngine;

public class CactusBloomAction : BaseAction
{
    private GameTile Tile;

    public CactusBloomAction(GameTile tile) 
	{
        Tile = tile;
	}

	public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
	{
        if (Game.Instance.CurrentLevel.Goals.HasObjective(ObjectiveType.Cactus))
        {
            AudioManager.Instance.PlayCue("Audio/Cues/Cactus_bloom");
            GameObject fx = ResourceManager.Create("FX_CactusCollectObjective", Tile.TileObj.transform.position);
            ObjectiveType type = ObjectiveType.Cactus;

            var handler = fx.GetComponent<ObjectiveCollectionHandler>();

            handler.ActivateSpine(type, EndBloom);

            // The tile is only hidden here so it stays on the board until EndBloom destroys it.
            Tile.gameObject.SetActive(false);

            return true;
        }

        else // This should be a normal Sink when the sink is just falling
        {
            TweenComp tween = Tween.CreateComp("ObjectiveCollect");
            var seq = tween.AddSequence(Tile.gameObject, EndNormalDrop);
            seq.AddClip(Tween.MoveTo(new Vector3(0, -2, 0), 0.35f, EaseType.EaseInQuad));
            tween.Play();
            return true;
        }
    }

    private void EndNormalDrop()
    {
        Game.Instance.CurrentLevel.Board.DestroyTileObject(Tile, Tile.Index);
        End();
    }
    public void EndBloom()
    {
        Game.Instance.CurrentLevel.Board.DestroyTileObject(Tile, Tile.Index);

        // End is called after a short 0.25 s delay rather than immediately.
        Wait.For(0.25f, End);
    }

}
