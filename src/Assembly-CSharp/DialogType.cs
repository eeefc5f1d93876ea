/// <summary>
/// What a dialog prefab is (UI, Alert or Module: the Type of its DialogController, which DialogManager reads), and the
/// names of the dialogs that PreGameController shows by type (DialogManager takes them as the dialog's name).
/// </summary>
public enum DialogType
{
	UI,
	Alert,
	Module,
	MapHUD,
	MenuPanelDialog,
	LeaderboardDialog,
	PreGameDialog,
	MoreLivesDialog,
	PG_SimpleModule,
	PG_DynamicSmallModule,
	PG_BoosterModule,
	PowerUpStoreDialog,
	PurchaseReviewDialog
}
