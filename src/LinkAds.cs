/*
 * Shows a rotating image banner that opens a link when clicked. Init asks the server singleton for
 * settings and, for each partner and self ad index, records the index and starts downloading its
 * images into a texture list for that index. ToggleLinkObj shows the banner and starts
 * ChangeAdImg, which cycles the textures of either the partner set or the self set. ChangeAdImg
 * calls GetLink for each index, which sets the link that OnLinkClicked opens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LinkAds : MonoBehaviour {

    private bool isOpenLink = false;
    private string linkAdd = "http://www.promo-games.example";
    public float radio = 1f;
    /// <summary>
    /// Chance, from 0 to 1, that a display pass shows partner ads rather than self ads.
    /// </summary>
    private float partnerRadio = 0.5f;//外部比例
    private List<int> partnerAdIndexes=new List<int> ();
    private List<int> selfAdIndexes = new List<int> ();
    private Dictionary<int, List<Texture>> partnerTexDict = new Dictionary<int, List<Texture>> ();
    private Dictionary<int, List<Texture>> selfTexDict = new Dictionary<int, List<Texture>> ();
    /// <summary>
    /// Retry count for each image URL, reset to 0 after a successful download.
    /// </summary>
    private Dictionary<string, int> imgRetryTimeDict = new Dictionary<string, int> ();//图片下载重试

    public RawImage linkObj;
    private int currentAdIndex = 0;
    Coroutine displaing;

    void Start ()
    {
        Init ();
    }

    public void Init ()
    {
        ZalviToServer.inst.GetLinkAdTag ( ( flag ) =>
          {
              isOpenLink = flag.flag;
              // The server sends percentages, and multiplying by 0.01 turns them into fractions.
              // For example, a partner_ratio of 30 becomes 0.3, the chance that ChangeAdImg picks
              // the partner set.
              radio = flag.ratio * 0.01f;
              partnerRadio = flag.partner_ratio * 0.01f;
              // Images are fetched only when the server turns the banner on; otherwise the index
              // lists stay empty. Dictionary.Add throws if an index repeats within one set.
              if (isOpenLink)
              {
                  if (flag.partnerad != null && flag.partnerad.Length > 0)
                  {
                      foreach (var item in flag.partnerad)
                      {
                          partnerAdIndexes.Add ( item.index );
                          partnerTexDict.Add ( item.index, new List<Texture> () );
                          if (item.filelist != null && item.filelist.Length > 0)
                          {
                              foreach (var fileitem in item.filelist)
                              {
                                  GetIcon ( fileitem.ad_img_url, fileitem.md5, partnerTexDict[item.index] );
                              }
                          }
                      }
                  }
                  if (flag.selfad != null && flag.selfad.Length > 0)
                  {
                      foreach (var item in flag.selfad)
                      {
                          selfAdIndexes.Add ( item.index );
                          selfTexDict.Add ( item.index, new List<Texture> () );
                          if (item.filelist != null && item.filelist.Length > 0)
                          {
                              foreach (var fileitem in item.filelist)
                              {
                                  GetIcon ( fileitem.ad_img_url, fileitem.md5, selfTexDict[item.index] );
                              }
                          }
                      }
                  }
              }
          }, () =>
          {
              Debug.LogError ( "GetLinkAdTag error" );
          } );
    }
    /// <summary>
    /// Each loaded texture is also shown at once at native size, so the banner passes
    /// ToggleLinkObj's texture check as soon as any image arrives. On failure the URL is retried up
    /// to three more times, four attempts in all, and a success resets the count.
    /// </summary>
    void GetIcon( string url, string md5, List<Texture> texes )
    {
        string _url = url;
        Http.inst.Load ( _url, ( tex ) =>
         {
             linkObj.texture = tex;
             linkObj.SetNativeSize ();
             if (!texes.Contains ( tex ))
             {
                 texes.Add ( tex );
             }
             if (imgRetryTimeDict.ContainsKey ( _url ))
             {
                 imgRetryTimeDict[_url] = 0;
             }
             else
             {
                 imgRetryTimeDict.Add ( _url, 0 );
             }
         }, () =>
         {
             if (!imgRetryTimeDict.ContainsKey ( _url ))
             {
                 imgRetryTimeDict.Add ( _url, 0 );
             }
             if (imgRetryTimeDict[_url] < 3)
             {
                 imgRetryTimeDict[_url]++;
                 GetIcon ( _url, md5, texes );
             }
         }, "", 60, md5 );
    }

    void GetLink (bool isPartnerAd)
    {
        linkAdd = ZalviToServer.inst.GetLinkAdUrl ( currentAdIndex, isPartnerAd );
    }

    /// <summary>
    /// The banner opens only when open is requested, the device has a network connection, the
    /// server enabled it and at least one image has loaded; any other call hides it. Stopping the
    /// old coroutine first keeps a single rotation running.
    /// </summary>
    public void ToggleLinkObj ( bool isOpen )
    {
        if (isOpen && Application.internetReachability != NetworkReachability.NotReachable && linkObj != null && isOpenLink && linkObj.texture != null)
        {
            linkObj.gameObject.SetActive ( isOpen );
            if (displaing != null)
            {
                StopCoroutine ( displaing );
            }
            displaing = StartCoroutine ( ChangeAdImg () );
        }
        else if (linkObj != null)
        {
            linkObj.gameObject.SetActive ( false );
        }
    }
    /// <summary>
    /// Each pass draws one random number: with partnerRadio 0.3, a value of 0.2 picks the partner
    /// set. It then shows each texture of each index in that set for five seconds. Visibility is
    /// checked only between passes, and a pass with no textures lasts one frame.
    /// </summary>
    IEnumerator ChangeAdImg ()
    {
        while (linkObj.gameObject.activeInHierarchy)
        {
            if (UnityEngine.Random.value < partnerRadio)
            {
                for (int i = 0; i < partnerAdIndexes.Count; i++)
                {
                    currentAdIndex = partnerAdIndexes[i];
                    // Updates linkAdd, so a click while this index's images are shown opens this
                    // index's link.
                    GetLink ( true );
                    for (int j = 0; j < partnerTexDict[currentAdIndex].Count; j++)
                    {
                        linkObj.texture = partnerTexDict[currentAdIndex][j];
                        linkObj.SetNativeSize ();
                        yield return new WaitForSeconds ( 5f );
                    }
                }
            }
            else
            {
                for (int i = 0; i < selfAdIndexes.Count; i++)
                {
                    currentAdIndex = selfAdIndexes[i];
                    GetLink ( false );
                    for (int j = 0; j < selfTexDict[currentAdIndex].Count; j++)
                    {
                        linkObj.texture = selfTexDict[currentAdIndex][j];
                        linkObj.SetNativeSize ();
                        yield return new WaitForSeconds ( 5f );
                    }
                }
            }
            yield return null;
        }
        yield return null;
    }

    public void OnLinkClicked ()
    {
        Application.OpenURL ( linkAdd );
    }

}
