/*
 * Makes every valid colored, unlocked tile wiggle so the player can pick one. Activate collects
 * the candidates through ResolveSelectables and starts a looping rotation tween for each, keyed by
 * tile index. SelectTile deactivates once a candidate is touched, and Deactivate stops each tween
 * and eases the tile back to zero rotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SelectableManager
{
        /// <summary>
        /// Kept parallel to Sequences, which holds each candidate's tween under its tile index.
        /// </summary>
        List<GameTile> Selectables = new List<GameTile>();
        Dictionary<int, TweenSequence> Sequences = new Dictionary<int, TweenSequence>();

        public float Frequencey;
        public float Amplitude;

        bool mActive;

        // Use this for initialization
        public SelectableManager()
        {
        }

        public void Update()
        {
        }

        public void Activate()
        {
            // Activating while already active is ignored, so a running wiggle is not rebuilt.
            if (mActive)
            {
                return;
            }

            Selectables.Clear();

            ResolveSelectables();

            mActive = true;
        }

        public void Deactivate()
        {
            mActive = false;

            for (int i = 0; i < Selectables.Count; i++)
            {
                Resume(Selectables[i]);
            }

            Sequences.Clear();
            Selectables.Clear();
        }

        public void SelectTile(GameTile tile)
        {
            for (int i = 0; i < Selectables.Count; i++)
            {
                // Deactivate empties Selectables, so the loop ends right after the first match.
                if (Selectables[i].Index == tile.Index)
                {
                    Logger.Log("TILE SELECTED", Logger.Level.Info);
                    Deactivate();
                }
            }
        }

        public void ResolveSelectables()
        {
            // temp resume tiles that got killed during gameplay
            for (int i = 0; i < Selectables.Count; i++)
            {
                // Tiles that have become locked are eased back to rest; null entries fall through
                // Resume, which ignores null.
                if (Selectables[i] == null || Selectables[i].Locked)
                {
                    Resume(Selectables[i]);
                }
            }

            // Cleared before the rebuild because Wiggle registers tweens with Dictionary.Add,
            // which throws on a repeated index.
            Selectables.Clear();
            Sequences.Clear();

            // Candidates are the valid colored tiles left after removing null or locked ones.
            List<int> all = Game.Instance.CurrentLevel.Board.Grid.GetValidColoredTiles();
            all = Game.Instance.CurrentLevel.Board.NullOrLockedFilter(all);

            for (int i = 0; i < all.Count; i++)
            {
                Selectables.Add(Globals.Grid.GetGameTileAt(all[i]));
                Wiggle(Globals.Grid.GetGameTileAt(all[i]));
            }
        }

        void Wiggle(GameTile tile)
        {
          // Each tile gets its own random tilt of 5 to 10 degrees and half-swing time of 0.15 to
          // 0.25 s, so the tiles do not move in step.
          float wiggleLeft = UnityEngine.Random.Range(5f, 10f);
          float wiggleLeftAndRightSpeed = UnityEngine.Random.Range(0.15f, 0.25f);

            TweenSequence s = Tween.CreateComp("wiggleTile" + tile.Index).AddSequence(tile.gameObject);

            s.AddClip(Tween.RotateTo(new Vector3(0, 0, wiggleLeft), wiggleLeftAndRightSpeed, EaseType.EaseInOutQuad));
            s.AddClip(Tween.RotateTo(new Vector3(0, 0, 0), wiggleLeftAndRightSpeed, EaseType.EaseInOutQuad));

            s.PingPong(1000);
            Sequences.Add(tile.Index, s);
            s.Play();
        }

        void Resume(GameTile tile)
        {
            if (tile != null && Sequences.ContainsKey(tile.Index))
            {
                // The looping wiggle is killed first, then the tile rotates back to zero over 0.2
                // s.
                Sequences[tile.Index].ForceKill();
                TweenSequence s = Tween.CreateComp("test").AddSequence(tile.gameObject);
                s.AddClip(Tween.RotateTo(Vector3.zero, 0.2f, EaseType.EaseOutQuad));
                s.Play();
            }
        }
        
}
