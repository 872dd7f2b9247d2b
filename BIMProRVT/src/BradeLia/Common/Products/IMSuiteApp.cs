namespace BradeLia.Common.Products
{
	/// <summary>
	/// Exposes which BradeLiaProduct an application in the suite belongs to.
	/// </summary>
	internal interface IMSuiteApp
	{
		BradeLiaProduct Product { get; }
	}
}
