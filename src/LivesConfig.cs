/// <summary>
/// Plain lives settings with no logic; every field keeps its default until assigned.
/// </summary>
public class LivesConfig {
	public string id;
	public string LivesDialog_Lives1Priority;
	public int LivesDialog_Lives1DiamondsPrice;
	public int LivesDialog_LivesFullDiamondsPrice;
	public int MaxLives;
	public int Lives1RecoveryTimeMin;
}
