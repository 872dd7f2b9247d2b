/*
 * Fixed catalogue of product records, each with an integer id, a name and a partner string. Both
 * constructors are private, so the seven static instances are the only ones, and they compare by
 * reference. Ids run 1 to 6 and then 10, and several instances share the same Name or Partner, so
 * only Id tells them apart.
 */
namespace BradeLia.Common.Interfaces
{
  public class Product
  {
    internal int Id { get; }

    internal string Name { get; }

    internal string Partner { get; }

    private Product(int id, string name, string partner) : this()
    {
      this.Id = id;
      this.Name = name;
      this.Partner = partner;
    }

    private Product()
    {
    }

    internal static readonly Product HangerWorks_BrateRio = new Product(1, "Hangerworks", "BrateRio");
    internal static readonly Product BIMPro_BRADELIA = new Product(2, "BIMPro", "BRADELIA");
    internal static readonly Product Uploader_Brimeto = new Product(3, "Uploader", "Brimeto");
    internal static readonly Product Uploader_Quaretix = new Product(4, "Uploader", "Victualic");
    internal static readonly Product Uploader_BRADELIA = new Product(5, "Uploader", "BRADELIA");
    internal static readonly Product HangerWorksPro = new Product(6, "HangerWorksPro", "BrateRio");

    internal static readonly Product BIMProHangerWorks_BrateRio = new Product(10, "BIMPro-HangerWorks-etc", "BRADELIA");
  }
}
