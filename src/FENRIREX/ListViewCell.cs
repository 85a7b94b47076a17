/*
 * Represents one row of a ListView and reports selection through OnCellSelected when clicked or
 * when focus arrives. Awake makes sure an InteractableElement sits on the same object and marks it
 * as ListViewCell, so that its SetFocus and LoseFocus send the OnFocus and OnUnfocus messages
 * handled here.
 */
using UnityEngine;

namespace FENRIREX
{
	public class ListViewCell : MonoBehaviour
	{
		public delegate void CellSelectedDelegate(ListViewCell cell);

		public CellSelectedDelegate OnCellSelected = delegate(ListViewCell cell) { };

		protected UIPanel cellPanel;

		public UISprite selectedBackgroundSprite;

		protected bool isSelected = false;
		/// <summary>
		/// Setting this shows or hides the highlight sprite to match, without notifying anyone.
		/// </summary>
		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				isSelected = value;
				if (selectedBackgroundSprite != null)
				{
					selectedBackgroundSprite.gameObject.SetActive(isSelected);
				}
			}
		}

		public InteractableElement interactableElement;

		public float width = 0;
		public float height = 0;

		private void Awake()
		{
			interactableElement = GetComponent<InteractableElement>();

			if (interactableElement == null)
			{
				interactableElement = gameObject.AddComponent<InteractableElement>();
			}

			interactableElement.elementType = InteractableElement.ElementType.ListViewCell;

			cellPanel = GetComponent<UIPanel>();

			if (selectedBackgroundSprite != null)
			{
				selectedBackgroundSprite.gameObject.SetActive(isSelected);
			}

			UIEventListener listener = GetComponent<UIEventListener>();

			if (listener != null)
			{
				listener.onClick += CellClicked;
			}
		}

		/// <summary>
		/// Calls SetActive only when the state actually changes.
		/// </summary>
		public virtual void SetState(bool state)
		{
			if (gameObject.activeSelf != state)
			{
				gameObject.SetActive(state);
			}
		}

		public virtual void ResetToDefaultValues()
		{

		}

		private void CellClicked(GameObject go)
		{
			OnCellSelected(this);
		}

		private void OnFocus()
		{
			IsSelected = true;
			OnCellSelected(this);
		}

		/// <summary>
		/// Clears the highlight without notifying the list, so the list's selectedCell is left
		/// unchanged.
		/// </summary>
		private void OnUnfocus()
		{
			IsSelected = false;
		}

		protected T FindChildWithName<T>(string childName) where T : MonoBehaviour
		{
			return FindChildWithName<T>(transform, childName);
		}

		/// <summary>
		/// Searches depth-first. The first child with the given name ends the search, returning
		/// null if that child lacks T.
		/// </summary>
		private T FindChildWithName<T>(Transform parent, string childName) where T : MonoBehaviour
		{
			foreach (Transform child in parent)
			{
				if (child.name == childName)
				{
					return child.GetComponent<T>();
				}

				T childObj = FindChildWithName<T>(child, childName);

				if (childObj != null)
				{
					return childObj;
				}
			}

			return null;
		}
	}
}
