using UnityEngine.UI;

/// <summary>
/// The account info popup of the settings ("AccountFieldDialog"): the generic message popup, with the player's account
/// id (the Facebook id once logged in, else the device id) in a field that the player can copy for the support team.
/// </summary>
public class AccountFieldController : GenericDialogController
{
	public InputField AccountField;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		// Filled after base.Initialize and again on every initialization, so the field always
		// shows the account string of the moment.
		AccountField.text = GameUtils.AccountString();

		return true;
	}
}
