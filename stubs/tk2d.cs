// Stand-ins for 2D Toolkit's sprites, text mesh and UI controls: no renderer stands behind them; each keeps its state
// (sprite name, color, text, value, toggle) in serialized fields so that it survives Instantiate; a UI item is clicked by SimulateClick.
using System;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] string m_spriteName = "";
	public Color color = Color.white;
	public Vector3 size = new Vector3(1, 1, 0);

	public string spriteName { get { return m_spriteName; } }
	public void SetSprite(string name) { m_spriteName = name; }
	public Bounds GetBounds() { return new Bounds(Vector3.zero, size); }
	// No renderer: there is no mesh to rebuild.
	public void Build() { }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { }

public class tk2dSpriteFromTexture : MonoBehaviour
{
	public Texture2D texture;
	// No renderer: there is no sprite to build from the texture.
	public void ForceBuild() { }
}

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string m_text = "";
	public string text { get { return m_text; } set { m_text = value; } }
}

public class tk2dUIProgressBar : MonoBehaviour
{
	[SerializeField] float m_value;
	public float Value { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }
}

public class tk2dUIToggleControl : MonoBehaviour
{
	[SerializeField] bool m_isOn;
	public bool IsOn { get { return m_isOn; } set { m_isOn = value; } }
}

public class tk2dUIToggleButton : MonoBehaviour
{
	[SerializeField] bool m_isOn;
	public bool IsOn { get { return m_isOn; } set { m_isOn = value; } }
}

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnClick;
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	// What a touch on the item does.
	public void SimulateClick()
	{
		if (OnClick != null) OnClick();
		if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
			sendMessageTarget.SendMessage(SendMessageOnClickMethodName);
	}
}
