using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RoadController : DialogController
{
    public List<Image> LongStraight;
    public Image RightCurve;
    public List<Image> ShortStraight;
    public Image LeftCurve;

    public int SegmentNumber;
    public float Height;
    public GameObject Tracker;

    /// <summary>
    /// Must equal road1 + road2 + road3 + road4 (169 + 220 + 40 + 220 = 649). Keep it in sync when
    /// a segment changes.
    /// </summary>
    private float mRoadLength = 649f;
    // road1 long straight in that direction
    private float road1 = 169f;
    // road2 the curve from east to south (more to the right)
    private float road2 = 220f;
    // road3 short straight which now runs south
    private float road3 = 40f;
    // road4  the second curve from south to east (more to the left)
    private float road4 = 220f;
    /// <summary>
    /// Radius shared by both curves. Each curve's length of 220 / 70 ≈ 3.14 rad, about half a turn.
    /// </summary>
    private float circleR = 70f;
    /// <summary>
    /// Direction of the first straight, 24° above the x axis.
    /// </summary>
    private float angle = 24.0f * Mathf.Deg2Rad;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        return(true);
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

    public void PlaceMarkers(int chapter)
    {
        // Markers sit at i/14 of the road, from 0 to 13/14. The last one stops short of the end,
        // and spacing is 649 / 14 ≈ 46.4 units.
        int numMarkers = 14;
        MAP_RoadJumpController tempPrefab;
        for (int i = 0; i< numMarkers; i++)
        {
            tempPrefab = (MAP_RoadJumpController)DialogManager.Instance.AddModule("MAP_RoadJumpModule", this, this.gameObject);
            tempPrefab.SetData(chapter, (float)i / (float)numMarkers);
            tempPrefab.SetPosition(RoadPosition((float)i / (float)numMarkers));
        }
    }

    public void FillRoad(float percent)
    {
        // percent is a fraction of the whole road. Above 1 no branch below matches, and every
        // piece stays at the 0 set next.
        float currentRoadLength = mRoadLength * percent;
        // first step -- draw the first long straight
        for (int i = 0; i < LongStraight.Count; i++)
        {
            LongStraight[i].fillAmount = 0.0f;
        }
        for (int i = 0; i < ShortStraight.Count; i++)
        {
            ShortStraight[i].fillAmount = 0.0f;
        }
        RightCurve.fillAmount = 0.0f;
        LeftCurve.fillAmount = 0.0f;

        // Every piece was reset to 0 above, so each later branch must refill all earlier pieces in
        // full.
        if (currentRoadLength < road1)
        {
            float current = currentRoadLength / road1;
            for (int i = 0; i < LongStraight.Count; i++)
            {
                LongStraight[i].fillAmount = current;
            } 
        }
        // second step -- draw the first curve
        else if (currentRoadLength < road1 + road2)
        {
            // draw the first long straight
            for (int i = 0; i < LongStraight.Count; i++)
            {
                LongStraight[i].fillAmount = 1.0f;
            }

            float current = (currentRoadLength - road1) / road2;
            // A finished curve sits at fillAmount 0.5, so progress through it maps to 0..0.5. For
            // example, 110 units into road2 gives 0.25.
            RightCurve.fillAmount = current * 0.5f;
        }
        // third step -- draw the second long straight (shorter)
        else if (currentRoadLength < road1 + road2 + road3)
        {
            // draw the first long straight
            for (int i = 0; i < LongStraight.Count; i++)
            {
                LongStraight[i].fillAmount = 1.0f;
            }
            // draw the first curve
            RightCurve.fillAmount = 0.5f;
            // draw the second longer straight
            float current = (currentRoadLength - road1 - road2) / road3;
            for (int i = 0; i < ShortStraight.Count; i++)
            {
                ShortStraight[i].fillAmount = current;
            }
        }
        // forth step -- draw the second curve
        else if (currentRoadLength <= road1 + road2 + road3 + road4)
        {
            // draw the first long straight
            for (int i = 0; i < LongStraight.Count; i++)
            {
                LongStraight[i].fillAmount = 1.0f;
            }
            // draw the first curve
            RightCurve.fillAmount = 0.5f;
            // draw the second longer straight
            for (int i = 0; i < ShortStraight.Count; i++)
            {
                ShortStraight[i].fillAmount = 1.0f;
            }
            // draw the second curve
            float current = (currentRoadLength - road1 - road2 - road3) / road4;
            LeftCurve.fillAmount = current * 0.5f;
        }
    }


    /// <summary>
    /// compute dynamically the position of the road in four steps
    /// </summary>
    public Vector2 RoadPosition(float percent)
    {
        float currentRoadLength = mRoadLength * percent;
        // Each step clamps its own length, so points past a segment use that segment's full
        // length.
        float length1 = currentRoadLength < road1 ? currentRoadLength : road1;
        // For example, 100 units along the 24° straight lands at about (91.4, 40.7).
        float currX = Mathf.Cos(angle) * length1;
        float currY = Mathf.Sin(angle) * length1;

        // step2 -- the first curve, first calculate the rotation angle of the point around the anchor of the image
        if (currentRoadLength > road1)
        {
            float length2 = currentRoadLength < road1 + road2 ? currentRoadLength - road1 : road2;
            // Arc length divided by radius gives the angle in radians. The whole of road2 gives
            // 220 / 70 ≈ 3.14.
            float rotateAngle = length2 / circleR;
            Vector2 anchor = RightCurve.GetComponent<RectTransform>().anchoredPosition;
            // Rotates the point about RightCurve's anchoredPosition. This assumes the anchor and
            // the path share one coordinate space.
            float tx = Mathf.Cos(rotateAngle) * (currX - anchor.x) - Mathf.Sin(rotateAngle) * (currY - anchor.y) + anchor.x;
            float ty = Mathf.Sin(rotateAngle) * (currX - anchor.x) + Mathf.Cos(rotateAngle) * (currY - anchor.y) + anchor.y;
            currX = tx;
            currY = ty;
        }
        // step3 ; the second straight road ~~ a shorter straight
        if (currentRoadLength > road1 + road2)
        {
            float length3 = currentRoadLength < road1 + road2 + road3 ? currentRoadLength - (road1 + road2) : road3;
            // Adding π runs this straight in the opposite direction to the first one.
            currX = currX + Mathf.Cos(angle + Mathf.PI) * length3;
            currY = currY + Mathf.Sin(angle + Mathf.PI) * length3;
        }
        // step4 ; the scond curve
        if (currentRoadLength > road1 + road2 + road3)
        {
            float length4 = currentRoadLength < road1 + road2 + road3 + road4 ? currentRoadLength - (road1 + road2 + road3) : road4;
            // The negated angle turns the opposite way from the first curve, about LeftCurve's
            // anchor.
            float rotateAngle = -length4 / circleR;
            Vector2 anchor = LeftCurve.GetComponent<RectTransform>().anchoredPosition;
            float tx = Mathf.Cos(rotateAngle) * (currX - anchor.x) - Mathf.Sin(rotateAngle) * (currY - anchor.y) + anchor.x;
            float ty = Mathf.Sin(rotateAngle) * (currX - anchor.x) + Mathf.Cos(rotateAngle) * (currY - anchor.y) + anchor.y;
            currX = tx;
            currY = ty;
        }
        // The rest part is very similar, according to the calculated rotation angle, x and y could be transformed around the center of corresponding image area
        return new Vector2(currX, currY);
    }
}
