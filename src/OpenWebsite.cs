using UnityEngine;
using UnityEngine.UI;

public class OpenWebsite : MonoBehaviour
{
	[SerializeField]
	private string url;

    // Start is called before the first frame update
    void Start()
    {
        // Needs a Button on the same GameObject; the Inspector url is opened as is on every click.
        GetComponent<Button>().onClick.AddListener(OpenWebsiteURL);
    }

    private void OpenWebsiteURL()
  {
    Application.OpenURL(url);
  }
}
