/*
 * Shows a build countdown bar. BeginBuild shows it and starts counting down, Update fills the bar
 * with elapsed time each frame, and Cancel hides it and zeroes the timers. On the right battle
 * site the object is flipped so the bar faces the other way.
 */
using UnityEngine;

public class MiddleBornBuildBar : MonoBehaviour {

	public UIProgressBar bar;
	public PackedSprite backPs;

	private float buildTime;
	private float lastTime;

	public bool isBuilding;

	void Start ()
	{
		if (BattleManager.Inst.LocalBattleSite == BattleSite.Right) {
			transform.Rotate (0f, 180f, 0f);
			// Turning 180 degrees about y negates local z in world space; negating the children's
			// local z cancels that, so the bar and its backing keep the same depth order.
			bar.transform.localPosition = InverseZ (bar.transform.localPosition);
			backPs.transform.localPosition = InverseZ (backPs.transform.localPosition);
		}
	}

	void Update ()
	{
		if (!isBuilding)
			return;

		if (lastTime > 0) {
			lastTime -= Time.deltaTime;
			if (lastTime < 0) {
				lastTime = 0;
			}
			// Example: buildTime 4 with 1 second gone leaves lastTime 3, giving a value of 0.25.
			bar.Value = (buildTime - lastTime) / buildTime;
		} else {
			// Reached the frame after lastTime hits 0, or at once if buildTime was 0, so the
			// division above never sees zero; the bar stays visible.
			BuildComplete ();
		}
	}

	public void BeginBuild (float buildTime)
	{
		Hide (false);
		isBuilding = true;
		lastTime = this.buildTime = buildTime;
	}

	public void BuildComplete ()
	{
		isBuilding = false;
	}

	public void Hide (bool val)
	{
		bar.Hide (val);
		backPs.Hide (val);
	}

	public void Cancel ()
	{
		Hide (true);
		isBuilding = false;
		lastTime = buildTime = 0;
	}

	private Vector3 InverseZ (Vector3 pos)
	{
		return new Vector3 (pos.x, pos.y, -pos.z);
	}

}
