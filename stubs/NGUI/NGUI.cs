// Stand-in for the NGUI kit (not NGUI): widgets with an alpha, and tweeners that move from start to end over duration.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public float alpha = 1.0f;
}

public class UILabel : UIWidget {
}

public class UISprite : UIWidget {
}

public class UITweener : MonoBehaviour {
	public float delay;
	public float duration = 1.0f;
	public float tweenFactor;
	bool forward = true;
	float waited;

	public void PlayForward() {
		forward = true;
		enabled = true;
	}

	public void PlayReverse() {
		forward = false;
		enabled = true;
	}

	public void ResetToBeginning() {
		tweenFactor = forward ? 0.0f : 1.0f;
		waited = 0.0f;
	}

	void Update() {
		waited += Time.deltaTime;
		if(waited <= delay)
			return;
		float step = duration > 0.0f ? Time.deltaTime / duration : 1.0f;
		tweenFactor = Math.Clamp(tweenFactor + (forward ? step : -step), 0.0f, 1.0f);
		if(tweenFactor == (forward ? 1.0f : 0.0f))
			enabled = false;
	}
}

public class TweenAlpha : UITweener {
}

public class TweenScale : UITweener {
}

public class TweenPosition : UITweener {
}

public class TweenRotation : UITweener {
}
