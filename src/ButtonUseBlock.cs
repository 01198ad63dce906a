/// <summary>
/// The "use" toggle of an unlocked quest block (ItemQuestNormal): whether the block idx of
/// Quest2DataList comes into the tray. It shows the "on" sprites while the block is in use.
/// </summary>
public class ButtonUseBlock : ButtonToggle
{
	public int idx;

	/// <summary>
	/// ButtonToggle shows spriteOn for false, so this answers "not in use".
	/// </summary>
	protected override bool GetSettingsValue()
	{
		return !Quest2DataList.getSharedInstance().IsUsing(idx);
	}

	protected override void ToggleSettingsValue()
	{
		Quest2DataList.getSharedInstance().ToggleUseQuest(idx);
	}
}
