// Stand-in for the sprite UI toolkit plug-in: sprites that keep size, colour, visibility and animation state.
using UnityEngine;

// Three corners of a clipping rectangle (top-left, top-right, bottom-left).
public struct Rect3D {
	public Vector3 topLeft, topRight, bottomLeft;

	public Rect3D(Vector3 tl, Vector3 tr, Vector3 bl) {
		topLeft = tl;
		topRight = tr;
		bottomLeft = bl;
	}

	public bool Contains(Vector3 p) {
		return p.x >= topLeft.x && p.x <= topRight.x && p.y >= bottomLeft.y && p.y <= topLeft.y;
	}
}

[StandIn]
public class SpriteRoot : MonoBehaviour {
	public float width;
	public float height;
	public Color color = Color.white;
	protected bool hidden;
	Rect3D clippingRect;
	Material material;

	public Color Color {
		get { return color; }
		set { SetColor(value); }
	}

	public Rect3D ClippingRect {
		get { return clippingRect; }
		set { clippingRect = value; }
	}

	public virtual void Start() { }

	public virtual void Hide(bool tf) { hidden = tf; }

	public bool IsHidden() { return hidden; }

	public virtual void SetColor(Color c) { color = c; }

	public virtual void SetMaterial(Material m) { material = m; }

	public Material GetMaterial() { return material; }

	public void SetSize(float width, float height) {
		this.width = width;
		this.height = height;
	}
}

// Animation state: which animation and frame is current. Animations have no frames here, so a played
// animation ends on the next frame and then calls the anim-complete delegate.
[StandIn]
public class SpriteBase : SpriteRoot {
	public delegate void AnimCompleteDelegate(SpriteBase sprite);

	AnimCompleteDelegate animCompleteDelegate;
	int animIndex = -1;
	string animName;
	int frame;
	bool animating;
	int animRun;

	public int CurAnimIndex { get { return animIndex; } }
	public string CurAnimName { get { return animName; } }
	public int CurFrame { get { return frame; } }
	public bool IsAnimating() { return animating; }

	public void SetAnimCompleteDelegate(AnimCompleteDelegate del) { animCompleteDelegate = del; }

	public virtual void PlayAnim(int index) { Play(index, null, 0); }
	public virtual void PlayAnim(int index, int frame) { Play(index, null, frame); }
	public virtual void PlayAnim(string name) { Play(-1, name, 0); }

	// Starts the animation only if it is not the one already playing.
	public virtual void DoAnim(int index) {
		if (!animating || animIndex != index) PlayAnim(index);
	}

	public virtual void DoAnim(string name) {
		if (!animating || animName != name) PlayAnim(name);
	}

	public void SetFrame(int f) { frame = f; }

	public void StopAnim() {
		animating = false;
		animRun++;
	}

	// Sets the current animation without playing it (control states).
	protected void SetCurrent(int index) {
		StopAnim();
		animIndex = index;
		animName = null;
		frame = 0;
	}

	void Play(int index, string name, int startFrame) {
		animIndex = index;
		animName = name;
		frame = startFrame;
		animating = true;
		int run = ++animRun;
		UIManager.instance.Schedule(this, 0f, () => {
			if (run != animRun) return;
			animating = false;
			if (animCompleteDelegate != null) animCompleteDelegate(this);
		});
	}
}

[StandIn]
public class AutoSpriteBase : SpriteBase {
	float framerate = 15f;

	public float Framerate { get { return framerate; } }

	public void SetFramerate(float fps) { framerate = fps; }

	public void SetState(int index) { SetCurrent(index); }
}

[StandIn]
public class PackedSprite : AutoSpriteBase {
}

[StandIn]
public class SimpleSprite : SpriteBase {
	public Vector2 pixelDimensions;

	public void SetPixelDimensions(int x, int y) { pixelDimensions = new Vector2(x, y); }
}
