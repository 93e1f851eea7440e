/// <summary>
/// Pairs a currency key with an integer amount, used for costs, rewards and balances.
/// </summary>
public class Currency
{
	public string key;
	public int value;

	public Currency() {
	}

	public Currency(string ckey, int cvalue) {
		key = ckey;
		value = cvalue;
	}
}
