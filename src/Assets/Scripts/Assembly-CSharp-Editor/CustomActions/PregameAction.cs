public class PregameAction : BaseAction 
{
	BasePregamePowerup[] mPowers;
	BasePregamePowerup mCurrentPower;

	int mCurrentIndex;

	public PregameAction() {}

	public override bool CanStart()
    {
        return true;
    }

	public override bool Start()
	{
		base.Start();

		Logger.Log("Starting Pregame action", 1, LogTag.Default);

		mCurrentIndex = 0;

		mPowers = Game.Instance.PowerUps.GetPreppedPowerUpActions();

		StartNextPGPowerUp();

		return true;
	}

	/// <summary>
	/// Each owned power-up calls this again on completion, so they run one at a time in array
	/// order.
	/// </summary>
	private void StartNextPGPowerUp()
	{
		// End fires once the index passes the last entry, including for an empty array.
		if(mCurrentIndex < mPowers.Length)
		{
			//If the player has the power up, activate it
			if(Inventory.Instance.CountOf(GameUtils.GetRCRIDForPowerUpType(mPowers[mCurrentIndex].Type)) > 0)
			{
				mCurrentPower = mPowers[mCurrentIndex];
				mCurrentPower.OnComplete(StartNextPGPowerUp);
				mCurrentPower.Activate();
			}
			else
			{
				//Skip the power up the player doesn't own
				mCurrentIndex++;
				StartNextPGPowerUp();
				return;
			}

			//Move to the next action
			mCurrentIndex++;
		}
		else
		{
			End();
		}	
	}
}
