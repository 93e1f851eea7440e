/// <summary>
/// A word list of the kind GetRandomWord filters by length and then picks from at random.
/// </summary>
public class RandomWords
{
    public string[] Words;
}
