/*
 * Moves a scroll panel to a new local position and shifts its clip offset by the opposite amount,
 * so the clipped view stays put on screen. The static helper adds the component to a GameObject
 * when it lacks one.
 */
using UnityEngine;

public class ScrollPanelHelper : MonoBehaviour {
	
	#region 定义变量
	UIPanel mPanel;
	Transform mTrans;
	UIScrollView mDrag;
	#endregion


	void Awake()
	{
		mPanel = gameObject.GetComponent<UIPanel> ();
		mDrag = GetComponent<UIScrollView>();
		mTrans = transform;
	}

	public void SetPos(Vector3 pos)
	{
		Vector3 oldPos = mTrans.localPosition;
		Vector3 newPos = pos;
		mTrans.localPosition = newPos;
		Vector3 deltaPos = newPos - oldPos;
		Vector2 co = mPanel.clipOffset;
		// Moving from x=0 to x=100 lowers clipOffset.x by 100.
		co.x -= deltaPos.x;
		co.y -= deltaPos.y;
		mPanel.clipOffset = co;
		if ( mDrag != null ) {
			mDrag.UpdateScrollbars(false);
		}
	}

	public static void UpdatePos(GameObject go, Vector3 pos)
	{
		ScrollPanelHelper helper = go.GetComponent<ScrollPanelHelper> ();
		if (helper == null) {
			helper = go.AddComponent<ScrollPanelHelper>();
		}
		helper.SetPos(pos);
	}
}
