/*
 * Shows one to three stacked target markers at a position. The markers grow in and pulse their
 * alpha while shown, then shrink out before the object returns to the pool.
 */
using UnityEngine;

public class TargetCircle : MonoBehaviour {

	public PackedSprite[] tarSprs;
	int	            num = 0;

	bool isShowing = false;
	float scale = 1f;
	float alpha = 1f;

	private bool isHide = true;
	
	public void ShowAt(int _circleNum, Vector3 zeroPos)
	{
		Show ();
		SetCircleNum(_circleNum, zeroPos);
	}
	
	void Show()
	{
		SetHide(false);
	}
	
	public void Hide()
	{
		SetHide(true);
	}
	
	void SetHide(bool _hide)
	{
		isHide = _hide;
	}

	public void SetCircleNum(int _circleNum, Vector3 zeroPos) {
        // The z is adjusted by DataUtil before the circle and its markers are placed.
        zeroPos = DataUtil.GetVisableZ(zeroPos);
        transform.position = zeroPos;

		num = _circleNum;
		for (int i = 0;i < _circleNum;i++){
			tarSprs[i].gameObject.SetActive(true);
		}
		// Markers spread vertically around the centre, 20 units apart: two sit at +10 and -10,
		// three at +20, 0 and -20. Sprites beyond the count are disabled.
		switch (_circleNum) {
		case 1:
            tarSprs[0].transform.position = zeroPos;
			tarSprs[1].gameObject.SetActive (false);
			tarSprs[2].gameObject.SetActive (false);
			break;
		case 2:
            tarSprs[0].transform.position = zeroPos + new Vector3(0, 10, 0);
            tarSprs[1].transform.position = zeroPos + new Vector3(0, -10, 0);
			tarSprs[2].gameObject.SetActive (false);
			break;
		case 3:
            tarSprs[0].transform.position = zeroPos + new Vector3(0, 20, 0);
            tarSprs[1].transform.position = zeroPos;
            tarSprs[2].transform.position = zeroPos + new Vector3(0, -20, 0);
			break;
		}
	}
	
	void Update () {
		// Nothing animates until SetCircleNum has run with a positive count.
		if (num <= 0)
			return;
		
		if (isHide) {
			if (scale > 0f) {
				// Scale changes by 4 per second, so growing or shrinking takes about 0.25 s.
				// Marker size is 40 by 20 times the scale.
				scale -= Time.deltaTime * 4;
				scale = scale < 0f ? 0f : scale;
				for (int i = 0;i < num;i++){
                    tarSprs[i].SetSize(40 * scale, 20 * scale);
				}
			} else {
				// Once fully shrunk, the object goes back to the pool.
				ObjectPoolManager.destroyPooled(gameObject);
				return;
			}
		} else {
			
			if (scale < 1f) {
				scale += Time.deltaTime*4;
				scale = scale > 1f ? 1f : scale;
				for (int i = 0;i < num;i++){
                    tarSprs[i].SetSize(40 * scale, 20 * scale);
				}
			}
		}
		
		if(!isHide)
		{
			// While shown, alpha fades from 1 to 0.2 and back at 1.5 per second, about 0.53 s each
			// way. isShowing marks the rising half.
			if (!isShowing && alpha > 0.2f) {
				alpha -= Time.deltaTime*1.5f;
				if (alpha < 0.2f) {
					alpha = 0.2f;
					isShowing = true;
				}
				for (int i = 0;i < num;i++){
                    tarSprs[i].SetColor(new Color(1, 1, 1, alpha));
				}
			} else if (isShowing && alpha < 1f) {
				alpha += Time.deltaTime*1.5f;
				if (alpha > 1f) {
					alpha = 1f;
					isShowing = false;
				}
				for (int i = 0;i < num;i++){
                    tarSprs[i].SetColor(new Color(1, 1, 1, alpha));
				}
			}
		}
	}
	
}
