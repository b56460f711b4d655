/// <summary>
/// The price of one homestead level: three products and their counts. A product of Invalid means
/// gold, at 10 per unit (see Homestead.UnlockNextLevel).
/// </summary>
[System.Serializable]
public class HomesteadLevels
{
	public Database.Products[] m_Products;
	public int[] m_ProductCount;

	public HomesteadLevels(Database.Products[] products, int[] counts)
	{
		m_Products = products;
		m_ProductCount = counts;
	}
}
