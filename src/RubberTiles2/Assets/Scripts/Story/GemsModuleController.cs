public class GemsModuleController : DialogController {

	public string GemsCount {
		get {
			return Inventory.Instance.CountOf(RCRID.Gem).ToString();
		}
	}

	public override bool Initialize(string name) {
		base.Initialize(name);
		return true;
	}

	public override void Terminate() {
		base.Terminate();
	}

	public override void Enter() {
		base.Enter();
	}

	public override void Exit(bool terminate) {
		base.Exit(terminate);
	}

	public void BuyGems() {
		// The shop is never opened without a connection. Only the error dialog is shown.
		if (!NetworkTest.ConnectionTest()) {
			var gdlg = (GenericDialogController)DialogManager.Instance.Show("GenericDialog");
			gdlg.SetData("Cannot connect to server, please check your connection and try again");
			return;
		}

		// The defaults just flush telemetry. The parent checks below replace them, and the success
		// and fail versions stay identical so either outcome restores the same state.
		StoreButtonDelegate forceSyncOnSuccess = () => { TelemetryManager.SendEvents(); };
		StoreButtonDelegate forceSyncOnFail = () => { TelemetryManager.SendEvents(); };

		// If we're called from the map HUD, we have to refresh both the top and bottom
		// pills, otherwise, the top pill will glitch out because Update() isn't being
		// called in the map HUD of course.
		var mapHUD = ModuleParent as MapHudController;
		if (mapHUD != null) {
			// The HUD and menu panel are taken down now and re-shown in whichever callback fires.
			DialogManager.Instance.Remove("MapHUD");
			DialogManager.Instance.Remove("MenuPanelDialog");
			forceSyncOnSuccess = () => {
				DialogManager.Instance.Show("MapHUD");
				DialogManager.Instance.Show("MenuPanelDialog");
				TelemetryManager.SendEvents();
			};
			forceSyncOnFail = () => {
				DialogManager.Instance.Show("MapHUD");
				DialogManager.Instance.Show("MenuPanelDialog");
				TelemetryManager.SendEvents();
			};
		}

		// If we're calling this from the continue dialog, we need to disable the level
		// while we're in this dialog, because both dialogs are level agnostic when it
		// comes to gem purchases. We do this by disabling the parent dialog.
		var cont = ModuleParent as LevelContinueController;
		if (cont != null) {
			// The continue dialog loses focus while the shop is open and regains it on either
			// outcome.
			cont.LoseFocus();
			forceSyncOnSuccess = () => {
				cont.GainFocus();
				TelemetryManager.SendEvents();
			};
			forceSyncOnFail = () => {
				cont.GainFocus();
				TelemetryManager.SendEvents();
			};
		}

		var dlg = (ShopController)DialogManager.Instance.Show("ShopDialog");
		dlg.SetData(null, forceSyncOnSuccess, forceSyncOnFail, SpendPath.PlainGemStore);
	}
}
