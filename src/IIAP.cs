/// <summary>
/// Contract for starting a purchase of a given quantity of a product named by its identifier
/// string.
/// </summary>
public interface IIAP
{
    void PurchaseProduct(string productIdentifier,int quantity);   
}
