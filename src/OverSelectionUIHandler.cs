
/*
 * Empty menu component: Start and Update do nothing, and it holds no state.
 */
using System.Collections;

using UnityEngine;

using ExitGames.Client.Photon;

using Hashtable=ExitGames.Client.Photon.Hashtable;

using UObject = UnityEngine.Object;



public class OverSelectionUIHandler : MonoBehaviour

{

	void Start ()

	{

	

	}

	void Update ()

	{

	

	}

}
