using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FENRIREX
{
	/// <summary>
	/// Base of every screen: keeps the focused InteractableElement, turns its element events into
	/// calls of the screen's own handlers and hands the screen over to the next one.
	/// </summary>
	public class ViewController : MonoBehaviour
	{
		public InteractableElement defaultFocus;

		private InteractableElement currentlySelectedElement;
		private List<InteractableElement> tabElements = new List<InteractableElement>();

		/// <summary>
		/// Stores the new element before focusing it, so the directional routine it starts already
		/// sees itself selected, and unfocuses the old one.
		/// </summary>
		public InteractableElement CurrentlySelectedElement
		{
			get
			{
				return currentlySelectedElement;
			}
			set
			{
				if (currentlySelectedElement == value)
				{
					return;
				}

				InteractableElement previous = currentlySelectedElement;
				currentlySelectedElement = value;

				if (previous != null)
				{
					previous.LoseFocus();
				}

				if (value != null)
				{
					value.SetFocus();
				}
			}
		}

		protected UIWidget Widget
		{
			get
			{
				return GetComponent<UIWidget>();
			}
		}

		public virtual void Awake()
		{
			UpdateInteractableElements();
		}

		public virtual void OnDestroy()
		{
		}

		/// <summary>
		/// Tab and Shift+Tab step through the elements in tab order.
		/// </summary>
		private void Update()
		{
			if (tabElements.Count == 0 || !Input.GetKeyDown(KeyCode.Tab))
			{
				return;
			}

			int step = (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) ? tabElements.Count - 1 : 1;
			int index = tabElements.IndexOf(currentlySelectedElement);
			CurrentlySelectedElement = tabElements[index < 0 ? 0 : (index + step) % tabElements.Count];
		}

		/// <summary>
		/// Calls this screen's method named after the element (its identifier, else its object name)
		/// and the event, e.g. btn_continue_OnClick, with the element or without an argument.
		/// </summary>
		public void InteractableElement_OnEvent(InteractableElement element, string eventName)
		{
			string id = string.IsNullOrEmpty(element.elementIdentifier) ? element.name : element.elementIdentifier;
			SendMessage(id + "_" + eventName, element, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// This screen fades out and goes inactive, then the next one comes in and takes its default
		/// focus; both run in unscaled time, so it works while the game is paused. Without a next
		/// screen this one only goes out.
		/// </summary>
		public void TransitionToViewController(ViewController next)
		{
			StartCoroutine(TransitionOutRoutine(next));
		}

		private IEnumerator TransitionOutRoutine(ViewController next)
		{
			WillTransitionOut();
			yield return StartCoroutine(FadeRoutine(0f));

			CurrentlySelectedElement = null;
			if (next != null)
			{
				next.gameObject.SetActive(true);
				next.StartCoroutine(next.TransitionInRoutine());
			}
			gameObject.SetActive(false);
		}

		protected IEnumerator TransitionInRoutine()
		{
			WillTransitionIn();
			GetComponent<UIRect>().alpha = 0f;
			yield return StartCoroutine(FadeRoutine(1f));

			DidTransitionIn();
			SelectDefault();
		}

		/// <summary>
		/// 0.2 seconds with squared progress, on the screen's widget or panel.
		/// </summary>
		private IEnumerator FadeRoutine(float targetAlpha)
		{
			UIRect rect = GetComponent<UIRect>();
			float initialAlpha = rect.alpha;
			float time = 0f;
			float duration = 0.2f;

			while (time < duration)
			{
				time += Time.unscaledDeltaTime;
				float progress = time / duration;
				progress *= progress;
				rect.alpha = Mathf.Lerp(initialAlpha, targetAlpha, progress);
				yield return 0;
			}

			rect.alpha = targetAlpha;
		}

		protected virtual void WillTransitionIn()
		{
		}

		protected virtual void DidTransitionIn()
		{
		}

		protected virtual void WillTransitionOut()
		{
		}

		protected void SelectDefault()
		{
			CurrentlySelectedElement = defaultFocus;
		}

		/// <summary>
		/// Rebuilds the tab order: this screen's own elements (not those of a screen below it) with a
		/// tabIndex of 0 or more, sorted by tabIndex.
		/// </summary>
		protected void UpdateInteractableElements()
		{
			tabElements.Clear();

			foreach (InteractableElement element in GetComponentsInChildren<InteractableElement>(true))
			{
				Transform owner = element.transform.parent;
				while (owner.GetComponent<ViewController>() == null)
				{
					owner = owner.parent;
				}

				if (owner == transform && element.tabIndex >= 0)
				{
					tabElements.Add(element);
				}
			}

			tabElements.Sort((a, b) => a.tabIndex.CompareTo(b.tabIndex));
		}

		/// <summary>
		/// Depth-first search of the children, inactive ones too, for the first one with this name
		/// that has a T.
		/// </summary>
		protected T FindChildWithName<T>(string childName) where T : Component
		{
			foreach (T child in GetComponentsInChildren<T>(true))
			{
				if (child.name == childName)
				{
					return child;
				}
			}

			return null;
		}
	}
}
