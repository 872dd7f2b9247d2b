/*
 * A fixed set of product records, each with a numeric Id, a name and a partner name. The private
 * constructors mean only the static fields inside the class create instances.
 */
namespace BradeLia.Common.Interfaces
{
    public class Product
    {
        /// <summary>
        /// The Ids run from 1 to 6 and then jump to 10, so they cannot serve as positions in a
        /// list.
        /// </summary>
        internal static readonly Product
            HangerWorks_BrateRio = new Product(1, "Hangerworks", "BrateRio"),
            BIMPro_BRADELIA = new Product(2, "BIMPro", "BRADELIA"),
            Uploader_Brimeto = new Product(3, "Uploader", "Brimeto"),
            Uploader_Quaretix = new Product(4, "Uploader", "Victualic"),
            Uploader_BRADELIA = new Product(5, "Uploader", "BRADELIA"),
            HangerWorksPro = new Product(6, "HangerWorksPro", "BrateRio"),
            BIMProHangerWorks_BrateRio = new Product(10, "BIMPro-HangerWorks-etc", "BRADELIA");

        internal int Id { get; }
        internal string Name { get; }
        internal string Partner { get; }

        private Product(int id, string name, string partner)
            : this()
        {
            Id = id;
            Name = name;
            Partner = partner;
        }

        private Product()
        {
        }
    }

}
