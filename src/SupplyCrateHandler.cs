/*
 * When the crate's health runs out, its death callback places ammo drops in a one-unit ring around
 * it and destroys the supply container.
 */
using UnityEngine;

public class SupplyCrateHandler : MonoBehaviour
{
    public GameObject AmmoDropPrefab;
    public GameObject SupplyContainer;
    public int SpawnedAmmoCrates = 4;
    private HealthHandler healthHandler;

    public void Start() 
    {
        healthHandler = GetComponent<HealthHandler>();
        healthHandler.addOnDeathCallback((GameObject go) => {
                this.supplyCrateOpened();
            });
    }

    public void supplyCrateOpened()
    {
        for(int i = 0; i < SpawnedAmmoCrates; i++)
        {
            // The angle step uses integer division: 4 drops are 90 degrees apart, and 7 are 51
            // apart rather than 51.4.
            Vector3 direction = Quaternion.AngleAxis(360 / SpawnedAmmoCrates * i, Vector3.up) * Vector3.forward * 1;
            Instantiate(AmmoDropPrefab, transform.position + direction, Quaternion.identity);
        }

        Destroy(SupplyContainer);
    }
}
