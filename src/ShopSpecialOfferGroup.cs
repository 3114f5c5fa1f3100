/*
 * Groups special offers under one transaction suffix and threshold value.
 */
using System.Collections.Generic;

public class ShopSpecialOfferGroup
{
    public string TransactionIdSuffix;

    public int ThresholdValue;

    public List<ShopOffer> AvailableSpecialOffers = new List<ShopOffer>();
}
