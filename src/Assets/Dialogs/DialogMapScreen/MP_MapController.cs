/*
 * Builds a vertically scrolling progress map inside ScrollContent: background panels, one segment
 * per unlocked chapter plus a trailing next-chapter segment, a road of stacked chunks, and
 * progress markers placed along that road. Initialize resets the friend flag and calls
 * FillContent, which draws everything and sizes the scroll content from Game.Instance.LastChapter.
 * DrawFriends later places friend avatars once and then calls PlacePlayer, which positions the
 * player, scrolls the view to it and fills the road up to the current level. Every road position
 * comes from PathPosition, which reads mRoadChunks, so DrawRoad must run before any marker, friend
 * or player is placed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MP_MapController : DialogController
{
	public GameObject ScrollContent;
	/// <summary>
	/// Guards DrawFriends so friend avatars are added only once per Initialize; it is set true only
	/// after the friend loop finishes.
	/// </summary>
	private bool mFriendsLoaded = false;
	public ScrollRect ScrollView;
	/// <summary>
	/// Road chunks in bottom-to-top order, one per chapter index; PathPosition and FillRoad index
	/// into it by chapter, and chunk 0's Height and anchored position act as the reference for all
	/// chunks.
	/// </summary>
	private List<RoadController> mRoadChunks = new List<RoadController>();

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		// Reset so that a re-initialized dialog draws its friends again on the next DrawFriends
		// call.
		mFriendsLoaded = false;

		FillContent();

		return true;
	}

	public override void Terminate()
	{
		DestroyPortals();
		base.Terminate();
	}

	public void FillContent()
	{
		float itemSpacing = 210f;
		float panelHeight = 315.6f;

		float totalRectHeight = itemSpacing * Game.Instance.Progress.Data.PackGroups.Count * 6;

		float marginSpace = 60f;

		// Panels cover LastChapter + 3 panel heights, one more than the content height set below.
		// For example, LastChapter 2 gives 315.6 * 5 = 1578, which DrawChapterPanels covers with a
		// single 2000-unit panel.
		DrawChapterPanels(panelHeight * (Game.Instance.LastChapter + 3));
		DrawChapterSegments(panelHeight, marginSpace);
		// Runs before DrawProgressMarkers because PathPosition reads the chunks this creates.
		DrawRoad(totalRectHeight + itemSpacing);
		DrawProgressMarkers();

		// Content height is panelHeight * (LastChapter + 2) + 60, for example 315.6 * 4 + 60 =
		// 1322.4 for LastChapter 2. PlacePlayer reads this height to compute its scroll position,
		// so it must be set before friends are drawn.
		ScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, panelHeight * (Game.Instance.LastChapter + 2) + marginSpace);
	}

	/// <summary>
	/// Only Intro and Progress markers get a module. Marker j of a chapter with Count markers sits
	/// at fraction j / Count along that chapter's chunk, so 4 markers land at 0, 0.25, 0.5 and
	/// 0.75, and none sits at the chunk top.
	/// </summary>
	private void DrawProgressMarkers()
	{
		for (int i = 0; i <= Game.Instance.LastChapter; i++)
		{
			for (int j = 0; j < Game.Instance.ChapterList[i].Markers.Count; j++)
			{
				int badgeNum = i + 1;
				string type = Game.Instance.ChapterList[i].Markers[j].Type.ToString();
				if (Game.Instance.ChapterList[i].Markers[j].Type == MapMarkerType.Intro || Game.Instance.ChapterList[i].Markers[j].Type == MapMarkerType.Progress)
				{
					MAP_ProgressPointController item = (MAP_ProgressPointController)DialogManager.Instance.AddModule("MAP_ProgressModule", this, ScrollContent);
					float val = (float)(j) / (float)(Game.Instance.ChapterList[i].Markers.Count);
					item.SetPosition(PathPosition(i, val));
					item.SetData(Game.Instance.ChapterList[i].Markers[j].Pie, Game.Instance.ChapterList[i].Markers[j].Slice);
				}
			}
		}
	}


	/// <summary>
	/// Adds at most one avatar per distinct HighLevel. Null friends, friends without a large
	/// profile image and friends with HighLevel below 1 are skipped. When several friends share a
	/// level, the first in array order wins.
	/// </summary>
	public void DrawFriends()
	{
		if (mFriendsLoaded)
		{
			return;
		}

		FacebookManager.FacebookFriend[] friends = FacebookManager.Instance.FriendsArray;

		float marginSpace = 0f;

		List<int> levelFriends = new List<int>();

		for (int i = 0; i < friends.Length; i++)
		{
			if (friends[i] == null)
			{
				continue;
			}

			Texture2D picture = new Texture2D(200, 200);
			if (!friends[i].ProfileImagesBytes.ContainsKey(FacebookManager.PictureSize.large.ToString()))
			{
				continue;
			}
			picture.LoadImage(friends[i].ProfileImagesBytes[FacebookManager.PictureSize.large.ToString()]);

			if (picture != null)
			{
				if (friends[i].HighLevel - 1 < 0)
				{
					continue;
				}

				if (levelFriends.Contains(friends[i].HighLevel - 1))
				{
					continue;
				}

				levelFriends.Add(friends[i].HighLevel - 1);

				MAP_FriendController item = (MAP_FriendController)DialogManager.Instance.AddModule("MAP_FriendModule", this, ScrollContent);
				if (friends[i].HighLevel - 1 >= Game.Instance.LevelSequence.Count)
				{
					continue;
				}
				// HighLevel is 1-based, so subtracting 1 gives the index into LevelSequence.
				long levelID = Game.Instance.LevelSequence[friends[i].HighLevel - 1];
				int chapterIndex = Game.Instance.Progress.GetAreaOfMarkerId(levelID);

				item.SetData(levelID);

				if (chapterIndex >= Game.Instance.Progress.Chapters.Count)
				{
					continue;
				}

				int markerIndex = Game.Instance.Progress.Chapters[chapterIndex].Markers.IndexOf(Game.Instance.Progress.GetMarkerForLevel(levelID));

				// The avatar's fraction along its chapter chunk is the marker index divided by
				// that area's LevelCount.
				item.SetPosition(PathPosition(chapterIndex, (float)markerIndex / (float)(Game.Instance.Areas[chapterIndex].LevelCount)));

				Sprite newSong = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.5f, 0.5f));
				item.FriendPicture.sprite = newSong;
			}
		}

		mFriendsLoaded = true;
		// PlacePlayer is reached only from here, so the player avatar and the road fill appear
		// only after friends are drawn.
		PlacePlayer();
	}

	/// <summary>
	/// Acts only on the per-chapter segments recorded in mChapterSegs; the trailing next-chapter
	/// segment is not in that list.
	/// </summary>
	public void DrawPortals()
	{
		for (int i = 0; i < mChapterSegs.Count; i++)
		{
			mChapterSegs[i].MakePortal();
		}
	}

	public void DestroyPortals()
	{
		for (int i = 0; i < mChapterSegs.Count; i++)
		{
			mChapterSegs[i].DestroyPortal();
		}
	}

	/// <summary>
	/// Stacks 2000-unit backgrounds from y = 0 while y &lt; height. A height of 1578 gives one
	/// panel, and 2100 gives two, at 0 and 2000. Zero or negative height gives none.
	/// </summary>
	private void DrawChapterPanels(float height)
	{
		float itemSpacing = 2000f;
		float y = 0f;
		for (y = 0; height > y; y += itemSpacing)
		{
			MAP_BackgroundController bg = (MAP_BackgroundController)DialogManager.Instance.AddModule("MAP_ChapterModule", this, ScrollContent);
			bg.SetPosition(new Vector2(0f, y));
			bg.SetZDepth();
		}
	}

	/// <summary>
	/// A fully filled chunk is placed one chunk height below the start, at (270, 80). Then
	/// LastChapter + 2 shadow and chunk pairs are stacked upward. Each new chunk starts empty and
	/// places the markers for its chapter index. Each step advances by chunk 0's height, so every
	/// chunk is assumed to be that tall.
	/// </summary>
	private void DrawRoad(float totalRectHeight)
	{
		float startY = 80f;
		float startX = 270f;

		RoadController shadow = (RoadController)DialogManager.Instance.AddModule("RoadChunk", this, ScrollContent);
		shadow.SetPosition(new Vector2(startX, startY - shadow.Height));
		shadow.FillRoad(1f);

		for (int i = 0; i < Game.Instance.LastChapter + 2; i++)
		{
			RoadController line = (RoadController)DialogManager.Instance.AddModule("RoadShadow", this, ScrollContent);
			line.SetPosition(new Vector2(startX, startY));

			mRoadChunks.Add((RoadController)DialogManager.Instance.AddModule("RoadChunk", this, ScrollContent));
			mRoadChunks[mRoadChunks.Count - 1].SetPosition(new Vector2(startX, startY));
			mRoadChunks[mRoadChunks.Count - 1].FillRoad(0f);
			mRoadChunks[mRoadChunks.Count - 1].PlaceMarkers(i);

			startY += mRoadChunks[0].Height;
		}
	}

	/// <summary>
	/// Chunks below currentChapter are filled completely and the current one partially. Chunks
	/// above keep the 0 fill set in DrawRoad. currentChapter must be less than mRoadChunks.Count.
	/// </summary>
	private void FillRoad(int currentChapter, float percentThrough)
	{
		for (int i = 0; i < currentChapter; i++)
		{
			mRoadChunks[i].FillRoad(1f);
		}

		mRoadChunks[currentChapter].FillRoad(percentThrough);
	}

	private List<MAP_ChapterSegmentController> mChapterSegs = new List<MAP_ChapterSegmentController>();

	private void DrawChapterSegments(float modHt, float offset)
	{
		// Cleared first so that a second call does not keep stale segments for the portal methods.
		mChapterSegs.Clear();

		for (int i = 0; i <= Game.Instance.LastChapter; i++)
		{
			MAP_ChapterSegmentController newSegment = ((MAP_ChapterSegmentController)DialogManager.Instance.AddModule("MAP_ChapterSegment", this, ScrollContent));
			mChapterSegs.Add(newSegment);
			newSegment.SetData(i);
			// Segment i sits at i * modHt + offset; for example, chapter 1 with modHt 315.6 and
			// offset 60 lands at 375.6.
			newSegment.SetPosition(new Vector2(0f, (i) * modHt + offset));
		}

		MAP_ChapterSegmentController nextChapter = ((MAP_ChapterSegmentController)DialogManager.Instance.AddModule("MAP_ChapterSegment", this, ScrollContent));
		nextChapter.SetData(true);
		nextChapter.SetPosition(new Vector2(0f, (Game.Instance.LastChapter + 1) * modHt + offset));
	}

	/// <summary>
	/// Six badges per pack group, stacked one modHt apart: badge i of group hh sits at (hh * 6 + i)
	/// * modHt + 60.
	/// </summary>
	private void DrawBadgeSegments(float modHt)
	{
		float offset = 60f;

		for (int hh = 0; hh < Game.Instance.Progress.Data.PackGroups.Count; hh++)
		{
			for (int i = 0; i < 6; i++)
			{
				MAP_BadgeController newSegment = ((MAP_BadgeController)DialogManager.Instance.AddModule("MAP_BadgeModule", this, ScrollContent));
				newSegment.SetData(hh, i);
				newSegment.SetPosition(new Vector2(0f, (hh * 6 + i) * modHt + offset));
			}
		}
	}

	private void PlacePlayer()
	{
		long levelID = Game.Instance.Progress.CurrentActiveLevel;
		int chapterIndex = Game.Instance.Progress.GetAreaOfMarkerId(levelID);
		int markerIndex = Game.Instance.Progress.Chapters[chapterIndex].Markers.IndexOf(Game.Instance.Progress.GetMarkerForLevel(levelID));
		// The fraction through the chapter is the marker index over the chapter's marker count.
		float percent = (float)(markerIndex) / (float)(Game.Instance.Progress.Chapters[chapterIndex].Markers.Count);

		MAP_PlayerController player = (MAP_PlayerController)DialogManager.Instance.AddModule("MAP_PlayerModule", this, ScrollContent);
		player.SetPicture();
		player.SetPosition(PathPosition(chapterIndex, percent));

		RectTransform contentRectTrans = ScrollContent.GetComponent<RectTransform>();
		float totalHeight = contentRectTrans.sizeDelta.y;
		float hudSize = 1136f;

		// Scales the content height by (chapter + fraction) / (LastChapter + 1), treating 1136 as
		// the visible height. For example, height 3000, LastChapter 4, chapter 2 and fraction 0.5
		// give pos 1500, and the else branch yields (1500 - 568) / (3000 - 1136) = 0.5, centring
		// the player. Positions within half a view of either end clamp to the bottom (0) or the
		// top (1).
		float pos = totalHeight * ((float)chapterIndex + percent) / ((float)Game.Instance.LastChapter + 1);

		if (pos < hudSize / 2f)
		{
			ScrollView.verticalNormalizedPosition = 0f;
		}
		else if (pos >(totalHeight - (hudSize / 2f)))
		{
			ScrollView.verticalNormalizedPosition = 1f;
		}
		else
		{
			ScrollView.verticalNormalizedPosition = (pos - (hudSize / 2f)) / (totalHeight - hudSize);
		}

		FillRoad(chapterIndex, percent);
	}

	/// <summary>
	/// Peels off whole chunk heights while more than one chunk remains, so a distance exactly equal
	/// to a chunk height stays in the lower chunk at fraction 1. For example, with height 400 and
	/// distance 900, it steps twice, leaving 100: chunk 2 at fraction 0.25, raised by 800.
	/// </summary>
	private Vector2 PathPosition(float distanceUp)
	{
		int chunkCount = 0;
		float heightBonus = 0f;
		float chunkHeight = mRoadChunks[0].Height;

		while (distanceUp - chunkHeight > 0f)
		{
			distanceUp -= chunkHeight;
			heightBonus += chunkHeight;
			chunkCount++;
		}

		float percentUp = distanceUp / chunkHeight;

		Vector2 newPosition = mRoadChunks[chunkCount].RoadPosition(percentUp);
		return new Vector2(newPosition.x, newPosition.y + heightBonus) + mRoadChunks[0].GetComponent<RectTransform>().anchoredPosition;
	}

	/// <summary>
	/// Uses chunk 0's road curve for every chapter and raises it by chapterIndex chunk heights, for
	/// example by +800 for chapter 2 with height 400. This assumes every chunk has the same road
	/// shape.
	/// </summary>
	private Vector2 PathPosition(int chapterIndex, float percentThrough)
	{
		float distanceUp = 0;

		float chunkHeight = mRoadChunks[0].Height;

		distanceUp += chunkHeight * chapterIndex;

		Vector2 newPosition = mRoadChunks[0].RoadPosition(percentThrough);

		return new Vector2(newPosition.x, newPosition.y + distanceUp) + mRoadChunks[0].GetComponent<RectTransform>().anchoredPosition; ;
	}

	/// <summary>
	/// Uses the same walk as PathPosition(float): each whole chunk passed is filled completely, and
	/// the remainder sets the fill fraction of the chunk it ends in.
	/// </summary>
	private void FillRoad(float distanceUp)
	{
		int chunkCount = 0;
		float chunkHeight = mRoadChunks[0].Height;

		while (distanceUp - chunkHeight > 0f)
		{
			distanceUp -= chunkHeight;

			mRoadChunks[chunkCount].FillRoad(1f);

			chunkCount++;
		}

		float percentUp = distanceUp / chunkHeight;

		mRoadChunks[chunkCount].FillRoad(percentUp);
	}

	public override void Enter()
	{
		// There is no transition of its own, so entering and exiting complete immediately.
		base.Enter();

		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		Exited();
	}
}
