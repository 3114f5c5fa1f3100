/*
 * For each shop item in an offer, finds the first Offer3DElement whose Name matches the item's
 * name, then instantiates that element's Resources prefab under the spawn point with the item's
 * index, scaled uniformly by the element's Scale. Items with no match get no model, and
 * SpawnPoints needs an entry for every item index that matches.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class Shop3dOfferPrefabsInitializer : MonoBehaviour 
{
	public List<Shop3DOfferElement> Offer3DElements;
    public List<Transform> SpawnPoints;

    public void SetOffer(ShopOffer offer)
    {
        for(int i = 0; i < offer.ShopItems.Count; i++)
        {
            var OfferInfo = offer.ShopItems[i].name;
            for(int j = 0; j < Offer3DElements.Count; j++)
            {
                if(Offer3DElements[j].Name.Equals(OfferInfo))
                {
                    var InitializedObject = Instantiate(Resources.Load(Offer3DElements[j].PrefabPath), SpawnPoints[i]) as GameObject;
                    InitializedObject.transform.localScale = Vector3.one * Offer3DElements[j].Scale;
                    // Stops at the first match, so duplicate names in Offer3DElements are never
                    // used.
                    break;
                }
            }
        }
    }
}
