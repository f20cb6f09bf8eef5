using UnityEngine;
using Lanroro;

public class Mgr_Offerwall : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Checked once, when Start runs. A later change in offer-wall availability has no effect
		// on this object.
		if (!SingletonAuto<OfferWallManager>.Instance.CanShowOfferWall()){
				gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
