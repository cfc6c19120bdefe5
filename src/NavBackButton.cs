/*
 * Positions the back button: SetDock fills the four fixed slide positions for the upper and lower
 * rows, sets the A and B endpoints to the upper row when they are still zero, and records which
 * row is in use; isEnable switches its collider on or off.
 */
using UnityEngine;

public  class NavBackButton : NavTweenSlide
{
    public UIWidget widget;
	public BoxCollider box;
    public UIEventTrigger eventTrigger;
 
    public override void SetDock(bool onBottom = false)
    {
        Transform screenAnchor = MainSceneController.Instance.ScreenAnchor.BottomLeft.transform;
        Vector3 position = this.transform.position;
            posUpIn = new Vector3(-435f, -428f, 0);
            posUpOut = new Vector3(-320f, -428f, 0);
            posDnIn = new Vector3(-435f, -533f, 0);
            posDnOut = new Vector3(-320f, -533f, 0);
       
        transform.position = position;
        if (posA == Vector3.zero)
            posA = posUpIn;
        if (posB == Vector3.zero)
            posB = posUpOut;

        isOnScreenBottom = onBottom;
    }
 

    public bool isEnable
    {
        get { return this.box.enabled;}
        set { this.box.enabled = value; }
    }
}
