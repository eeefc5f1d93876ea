/*
 * Shows a leaderboard dialog for one level. The content panel starts 1100 units below its place,
 * and SetData asks LeaderboardManager for that level's leaders. The callback then slides the panel
 * up and fills it with player modules: one per leader, one for the player's own saved score, and
 * empty slots when logged in to Facebook. PlaceLeaders sorts them by score, trims them to
 * LeaderboardForLevel.MAX_LEADERS and lays them out in a centred row.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Leaderboard;
using System.Collections.Generic;
using System.Linq;

public class LeaderboardController : DialogController {
    public GameObject ContentPanel;   

    private int mUltOrder; // the ultimate order of puzzle (ie: 7 if it is the 7th puzzle overall)

    private List<LBD_PlayerController> mLeaderModules = new List<LBD_PlayerController>();    
	
	public override bool Initialize( string name ) {
        base.Initialize( name );
        // Moves the panel off-screen by the same 1100 units that the callback slides it up and
        // Exit slides it down.
        this.MoveBy( ContentPanel, new Vector3( 0, -1100, 0 ) );
        return true;
    }
    
    public override void Terminate() {
       base.Terminate();
    }
    
    public override void Enter() {       
        base.Enter();
        this.Entered();
    }
    
    public override void Exit( bool terminate ) {        
        base.Exit( terminate );
        this.SlideDown( ContentPanel, 1100, 0.5f, null, 0f, EaseType.EaseInQuart );
        this.Exited();
    }


    public void SetData( int ultOrder ) {
        mUltOrder = ultOrder;
        LeaderboardManager.PrepLeadersAtLevel( ultOrder , LeaderboardCallback );
    }

    void LeaderboardCallback( bool result ) {
        // The request can finish after the dialog has exited, and returning here skips the
        // slide-up and any module creation.
        if( IsExited ) {
            return;
        }

        // The panel slides up even on failure, so the dialog still appears, just without leaders.
        this.SlideUp( ContentPanel, 1100, 0.75f, Entered, 0.2f, EaseType.EaseOutQuint );

        if( result ) {

            Leader[] arr = LeaderboardManager.LeaderArrayAtLevel( mUltOrder );

            string str = "---- Leaderboard for Level " + mUltOrder + " ----\n";
            for( int i = 0; i < arr.Length; i++ ) {

                str += "\tID: " + arr[i].FBID + " \tScore: " + arr[i].Score + "\n";
            }
            Logger.Log( str, LogLevel.Debug, LogTag.Server );

            SetLeaders( arr );
        }
        else {
            Logger.Log( "Unable to get leaderboard do to issue", LogLevel.Info, LogTag.Server );
        }
    }

    void SetLeaders( Leader[] i_leaders ) {

        for( int i = 0; i < i_leaders.Length; i++ ) {
            LBD_PlayerController lpc = (LBD_PlayerController)DialogManager.Instance.AddModule( "LBD_PlayerModule", this, ContentPanel );
            
            if( lpc.SetData( i_leaders[i] ) )
                mLeaderModules.Add( lpc );
            else
                DialogManager.Instance.RemoveModule( lpc, this );
        }

        // ultOrder is 1-based here, so level 7 reads LevelSequence[6]. A saved score of zero or
        // less adds no module.
        int mySavedScore = SaveUtils.GetLevelSaveData( Game.Instance.LevelSequence[ mUltOrder - 1 ] ).Score;
        if( mySavedScore > 0 ) {

            LBD_PlayerController lpc = (LBD_PlayerController)DialogManager.Instance.AddModule( "LBD_PlayerModule", this, ContentPanel );
            lpc.SetData( mySavedScore );
            mLeaderModules.Add( lpc );
        }

        if ( FacebookManager.Instance.IsLoggedIn ) {
            // Pads with empty modules up to four in all; with four or more modules already
            // present, nothing is added.
            for ( int i = mLeaderModules.Count; i < 4; i++ ) {

                LBD_PlayerController lpc = (LBD_PlayerController)DialogManager.Instance.AddModule( "LBD_PlayerModule", this, ContentPanel );
                lpc.SetEmpty();
                mLeaderModules.Add( lpc );
            }            
        }

        PlaceLeaders();
    }

    void SortLeaders() {
        // Sorts by Score, highest first, by moving each next module left past lower scores. For
        // example, scores 3, 5, 4 become 5, 3, 4 and then 5, 4, 3.
        for ( int i = 0; i < mLeaderModules.Count - 1; i++ ) {
            for ( int j = i + 1; j > 0; j-- ) {
                if ( mLeaderModules[ j - 1 ].Score < mLeaderModules[ j ].Score ) {
                    LBD_PlayerController temp = mLeaderModules[ j- 1 ];
                    mLeaderModules[ j - 1 ] = mLeaderModules[ j ];
                    mLeaderModules[ j ] = temp;
                }
            }		
        }
    }

    void PlaceLeaders() {
        if( mLeaderModules.Count < 1 ) {
            Logger.Log( "Not enough leaders to show on this level!", LogLevel.Debug, LogTag.Dialogs );
            return;
        }

        SortLeaders();

        // After sorting, the lowest scores are last, so trimming from the end keeps the top
        // MAX_LEADERS.
        while( mLeaderModules.Count > LeaderboardForLevel.MAX_LEADERS ) {
            DialogManager.Instance.RemoveModule( mLeaderModules[mLeaderModules.Count - 1], this );
            mLeaderModules.Remove( mLeaderModules[mLeaderModules.Count - 1] );
        }


        const float OFFSET = 120;
        // With spacing 120, three modules give totalWidth 240 and x positions -120, 0 and 120,
        // centred on zero.
        float totalWidth = OFFSET * ( mLeaderModules.Count - 1);

        for( int i = 0; i < mLeaderModules.Count; i++ ) {
            mLeaderModules[i].SetPosition( new Vector2( OFFSET * i - totalWidth/2, 0 ) );
        }
    }
}
