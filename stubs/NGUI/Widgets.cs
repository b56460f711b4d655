// Stand-in for NGUI's widgets (UIRect, UIWidget, UISprite, UITexture, UILabel, UIPanel, UIRoot): plain data, nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	// Only the anchor's target is kept; no layout is done.
	public class AnchorPoint
	{
		public Transform target;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
}

public class UIWidget : UIRect
{
	public int width { get; set; } = 100;
	public int height { get; set; } = 100;
	public Color color { get; set; } = Color.white;
}

public class UISprite : UIWidget
{
	public string spriteName { get; set; }
}

public class UITexture : UIWidget
{
	public Texture mainTexture { get; set; }
}

public class UILabel : UIWidget
{
	public string text { get; set; } = "";
}

public class UIPanel : UIRect
{
	// A plausible clip width for the scroll views' entries.
	public float width { get { return 1000f; } }
}

public class UIRoot : MonoBehaviour
{
	// The UI is laid out for a fixed height, as with NGUI's "Constrained" scaling.
	public int activeHeight { get { return 1080; } }
}
