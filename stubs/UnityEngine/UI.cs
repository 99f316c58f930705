// Stand-in for Unity's UI components (UnityEngine.UI): no drawing or input; ScrollRect moves its content by its velocity, kept inside the viewport.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
	/// <summary>
	/// Unity's ScrollRect measures the real rects of its viewport and content. This stub takes both
	/// sizes from sizeDelta, which equals the rect size only when the anchors meet at a point, and
	/// it measures against the ScrollRect's own RectTransform.
	/// </summary>
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public TextAnchor alignment = TextAnchor.UpperLeft;
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class RawImage : MaskableGraphic
	{
	}

	public class Mask : MonoBehaviour
	{
		public bool showMaskGraphic = true;
	}

	public class CanvasScaler : MonoBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800f, 600f);
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField]
		bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
					return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		public float minValue = 0f;
		public float maxValue = 1f;
		public SliderEvent onValueChanged = new SliderEvent();

		[SerializeField]
		float m_Value;

		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (m_Value == v)
					return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;
		public bool inertia = true;
		public float decelerationRate = 0.135f;
		public Vector2 velocity;

		public float horizontalNormalizedPosition
		{
			get { return GetNormalized(0); }
			set { SetNormalized(0, value); }
		}

		RectTransform viewRect
		{
			get { return transform as RectTransform; }
		}

		void ContentSpan(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
		{
			RectTransform view = viewRect;
			float pos = axis == 0 ? content.localPosition.x : content.localPosition.y;
			float pivot = axis == 0 ? content.pivot.x : content.pivot.y;
			float scale = axis == 0 ? content.localScale.x : content.localScale.y;
			contentSize = (axis == 0 ? content.sizeDelta.x : content.sizeDelta.y) * scale;
			contentMin = pos - pivot * contentSize;
			viewSize = axis == 0 ? view.sizeDelta.x : view.sizeDelta.y;
			viewMin = 0f - (axis == 0 ? view.pivot.x : view.pivot.y) * viewSize;
		}

		float GetNormalized(int axis)
		{
			if (content == null)
				return 0f;
			float contentMin, contentSize, viewMin, viewSize;
			ContentSpan(axis, out contentMin, out contentSize, out viewMin, out viewSize);
			if (contentSize <= viewSize)
				return viewMin > contentMin ? 1f : 0f;
			return (viewMin - contentMin) / (contentSize - viewSize);
		}

		void SetNormalized(int axis, float normalized)
		{
			if (content == null)
				return;
			float contentMin, contentSize, viewMin, viewSize;
			ContentSpan(axis, out contentMin, out contentSize, out viewMin, out viewSize);
			float newMin = viewMin - normalized * (contentSize - viewSize);
			Vector3 p = content.localPosition;
			if (axis == 0)
				p.x += newMin - contentMin;
			else
				p.y += newMin - contentMin;
			content.localPosition = p;
		}

		void LateUpdate()
		{
			if (content == null)
				return;
			float dt = Time.unscaledDeltaTime;
			if (!inertia)
				velocity = Vector2.zero;
			velocity *= (float)Math.Pow(decelerationRate, dt);
			if (Math.Abs(velocity.x) < 1f)
				velocity.x = 0f;
			if (Math.Abs(velocity.y) < 1f)
				velocity.y = 0f;
			if (horizontal)
				Move(0, velocity.x * dt);
			else
				velocity.x = 0f;
			if (vertical)
				Move(1, velocity.y * dt);
			else
				velocity.y = 0f;
		}

		void Move(int axis, float delta)
		{
			if (delta == 0f)
				return;
			Vector3 p = content.localPosition;
			if (axis == 0)
				p.x += delta;
			else
				p.y += delta;
			content.localPosition = p;
			float contentMin, contentSize, viewMin, viewSize;
			ContentSpan(axis, out contentMin, out contentSize, out viewMin, out viewSize);
			float lowest = Math.Min(viewMin, viewMin + viewSize - contentSize);
			float highest = Math.Max(viewMin, viewMin + viewSize - contentSize);
			// Content that passes a bound is pushed back onto it and its velocity on that axis is
			// zeroed. Unity's ScrollRect does this only with MovementType.Clamped; its default,
			// Elastic, lets the content overshoot and spring back.
			if (contentMin < lowest || contentMin > highest)
			{
				float clamped = contentMin < lowest ? lowest : highest;
				if (axis == 0)
				{
					p.x += clamped - contentMin;
					velocity.x = 0f;
				}
				else
				{
					p.y += clamped - contentMin;
					velocity.y = 0f;
				}
				content.localPosition = p;
			}
		}
	}
}
