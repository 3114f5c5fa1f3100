using UnityEngine;

[RequireComponent(typeof(DrasaTix.VGCustomerSupport.VGCustomerSupport))]
public class SupportButton : MonoBehaviour
{
    private DrasaTix.VGCustomerSupport.VGCustomerSupport VGCS;
    /// <summary>
    /// Looks up the support component that RequireComponent guarantees on this object.
    /// </summary>
    private void Start()
    {
        VGCS = GetComponent<DrasaTix.VGCustomerSupport.VGCustomerSupport>();
    }

    public void SupportButtonClicked()
    {
        // Opens the support page in the external browser, with the device in its query.
        VGCS.Initialize("https://support.example/website");
        VGCS.OpenSupportSite();
    }
    
}
