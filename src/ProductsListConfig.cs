/*
 * A plain holder for a product's name and its two integer values, HC and SC.
 */
using UnityEngine;

public class ProductsListConfig {
    /// <summary>
    /// Sets all three properties, which stay settable afterwards.
    /// </summary>
    public ProductsListConfig(string newName, int newValueHC, int newValueSC) {
        ProductName = newName;
        ProductValueOfHC = newValueHC;
        ProductValueOfSC = newValueSC;
    }

    public string ProductName { get; set; }
    public int ProductValueOfHC { get; set; }
    public int ProductValueOfSC { get; set; }
}
