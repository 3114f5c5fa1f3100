// Stand-in for Unity IAP's product catalog (UnityEngine.Purchasing.ProductCatalog, ProductCatalogItem): read from the IAPProductCatalog text asset in Resources.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    [Serializable]
    public class ProductCatalogItem
    {
        public string id;
        public ProductType type;
    }

    [Serializable]
    public class ProductCatalog
    {
        [SerializeField] List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public ICollection<ProductCatalogItem> allProducts => products;

        public static ProductCatalog LoadDefaultCatalog()
        {
            var asset = Resources.Load<TextAsset>("IAPProductCatalog");
            return asset == null ? new ProductCatalog() : JsonUtility.FromJson<ProductCatalog>(asset.text);
        }
    }
}
