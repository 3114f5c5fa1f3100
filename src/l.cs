/// <summary>
/// Pairs a spend threshold in cents with the special offer groups shown from that threshold up.
/// </summary>
public class l<TAveragePurchase, TPossibleOffers>
{
    public TAveragePurchase averagePurchase { get; }

    public TPossibleOffers possibleOffers { get; }

    public l(TAveragePurchase averagePurchase, TPossibleOffers possibleOffers)
    {
        this.averagePurchase = averagePurchase;
        this.possibleOffers = possibleOffers;
    }
}
