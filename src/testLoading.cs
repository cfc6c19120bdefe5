/*
 * Holds a smallLoadingDelay of two seconds, while Start and Update do nothing.
 */
using UnityEngine;

public class testLoading : MonoBehaviour {

    public float smallLoadingDelay = 2f;

    void Start() {

    }

    void Update() {

    }

}
