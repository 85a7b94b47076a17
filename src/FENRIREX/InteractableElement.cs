/*
 * Wraps one selectable UI control so that a parent ViewController can move focus between controls.
 * SetFocus and LoseFocus apply focus for the control type found in Awake. For Directional elements
 * they also start and stop a coroutine that reads arrow keys and axes each frame while this
 * element remains the parent's CurrentlySelectedElement. That coroutine looks up a neighbour in
 * the directions array and passes selection to it through the parent. Four static flags, shared by
 * every instance, stop a held direction from moving more than once, and clicks and input changes
 * are forwarded to the parent as named events.
 */
using System.Collections;
using UnityEngine;

namespace FENRIREX
{
	public class InteractableElement : MonoBehaviour
	{
		/// <summary>
		/// SetFocus and LoseFocus only compare against Directional, so NoSelection and TabOnly
		/// behave alike in this class.
		/// </summary>
		public enum InteractionType
		{
			NoSelection,
			TabOnly,
			Directional
		}

		public enum OnClickBehaviour
		{
			Nothing,
			ActionElement,
			Self
		}

		/// <summary>
		/// Unknown (-1) makes Awake detect the type from the components attached to the same
		/// object.
		/// </summary>
		public enum ElementType
		{
			Unknown = -1,
			Button,
			ImageButton,
			InputField,
			ListViewCell
		}

		[System.Serializable]
		public class DirectionalElement
		{
			/// <summary>
			/// In this class None is only used as the previous direction reported when the
			/// coroutine had no direction on the frame before.
			/// </summary>
			public enum Direction
			{
				None     = -1,
				Up       = 0,
				Down     = 1,
				Left     = 2,
				Right    = 3
			}

			public InteractableElement element;
			public Direction direction = Direction.Down;
		}

		/// <summary>
		/// Raised each frame a direction is read but no neighbour is returned for it. For example,
		/// holding Right against an edge reports (Right, None) on the first such frame and (Right,
		/// Right) on later ones.
		/// </summary>
		public delegate void NavigateEventHandle(
			InteractableElement.DirectionalElement.Direction newDirection, 
			InteractableElement.DirectionalElement.Direction previousDirection
		);

		public string elementIdentifier = string.Empty;
		public int elementTag = -1;

		public InteractionType interactionType = InteractionType.TabOnly;
		/// <summary>
		/// ListView writes the row index here, or -1 when interaction is off or the cell stays in
		/// the pool.
		/// </summary>
		public int tabIndex = -1;

		public OnClickBehaviour onClickBehaviour = OnClickBehaviour.Self;

		public ElementType elementType = ElementType.Unknown;
		public DirectionalElement[] directions;

		/// <summary>
		/// When true, an ImageButton grows to 1.07 on focus and shrinks back to 1 when it loses
		/// focus.
		/// </summary>
		public bool scaleWhenFocused = true;

		/// <summary>
		/// Walks up from the parent transform to the first ViewController and caches it. While none
		/// is found, the walk repeats on every read and the result is null.
		/// </summary>
		protected ViewController ParentViewController
		{
			get
			{
				Transform parent = transform.parent;
				while (parentViewController == null && parent != null)
				{
					parentViewController = parent.GetComponent<ViewController>();
					parent = parent.parent;
				}

				return parentViewController;
			}
		}

		public NavigateEventHandle onDirectionalNavigate;

		private ViewController parentViewController;
		/// <summary>
		/// Direction read on the previous frame, null when there was none; it is not updated on
		/// frames that end in a continue.
		/// </summary>
		private DirectionalElement.Direction? previousDirection;
		private Coroutine scaleRoutine;
		/// <summary>
		/// These flags are static so that after a move lands on a new element, that element's
		/// coroutine does not repeat the move while the same key or stick is still held. Any frame
		/// with no direction clears all four.
		/// </summary>
		private static bool wasDown = false;
		private static bool wasUp = false;
		private static bool wasLeft = false;
		private static bool wasRight = false;
		
		/// <summary>
		/// Keeps a type set in the inspector, or set before Awake, and detects it only when still
		/// Unknown.
		/// </summary>
		private void Awake()
		{
			if (elementType == ElementType.Unknown)
			{
				DetermineElementType();
			}
		}

		/// <summary>
		/// Keeps the parent's selection in step with the input field's own selected state, so
		/// clicking into the field selects this element and leaving the field clears the selection.
		/// It reads ParentViewController every frame, so an InputField element needs a
		/// ViewController above it.
		/// </summary>
		private void Update()
		{
			switch (elementType)
			{
				case ElementType.InputField:
				{
					if (TextInput.isSelected == true)
					{
						if (ParentViewController.CurrentlySelectedElement != this)
						{
							ParentViewController.CurrentlySelectedElement = this;
						}
					}
					else if (ParentViewController.CurrentlySelectedElement == this)
					{
						ParentViewController.CurrentlySelectedElement = null;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Reads at most one direction per frame and either hands selection to a neighbour, which
		/// ends the routine, or raises onDirectionalNavigate.
		/// </summary>
		private IEnumerator CheckDirectionalInputRoutine()
		{
			while (this == ParentViewController.CurrentlySelectedElement)
			{
				// Yielding before reading input skips the frame in which focus arrived, so the
				// press that moved focus here is not read again.
				yield return 0;

				DirectionalElement.Direction? selectedDirection = null;

				InteractableElement element = null;

				// Arrow-key presses win over the axes, are checked in the order Left, Up, Down,
				// Right, and count only on the frame they go down.
				if (Input.GetKeyDown(KeyCode.LeftArrow))
				{
					selectedDirection = DirectionalElement.Direction.Left;
				}
				else if (Input.GetKeyDown(KeyCode.UpArrow))
				{
					selectedDirection = DirectionalElement.Direction.Up;
				}
				else if (Input.GetKeyDown(KeyCode.DownArrow))
				{
					selectedDirection = DirectionalElement.Direction.Down;
				}
				else if (Input.GetKeyDown(KeyCode.RightArrow))
				{
					selectedDirection = DirectionalElement.Direction.Right;
				}
				else
				{
					// The keyboard axis replaces the controller axis only beyond ±0.4, and a
					// direction needs more than ±0.5. For example, Horizontal 0.3 with
					// Horizontal_Keyboard 0.6 gives 0.6 and so Right. Horizontal_Keyboard 0.45
					// replaces the value but is too small, so vertical is tried. Horizontal is
					// checked first, so a diagonal picks left or right.
					float xAxisVal = Input.GetAxis("Horizontal");
					float xAxisVal_kb = Input.GetAxis("Horizontal_Keyboard");
					if (xAxisVal_kb > 0.4f || xAxisVal_kb < -0.4f)
					{
						xAxisVal = xAxisVal_kb;
					}

					if (xAxisVal > 0.5f)
					{
						selectedDirection = DirectionalElement.Direction.Right;
					}
					else if (xAxisVal < -0.5f)
					{
						selectedDirection = DirectionalElement.Direction.Left;
					}
					else
					{
						float yAxisVal = Input.GetAxis("Vertical");
						float yAxisVal_kb = Input.GetAxis("Vertical_Keyboard");
						if (yAxisVal_kb > 0.4f || yAxisVal_kb < -0.4f)
						{
							yAxisVal = yAxisVal_kb;
						}

						if (yAxisVal > 0.5f)
						{
							selectedDirection = DirectionalElement.Direction.Up;
						}
						else if (yAxisVal < -0.5f)
						{
							selectedDirection = DirectionalElement.Direction.Down;
						}
					}
				}

				if (selectedDirection.HasValue)
				{
					// A direction already taken and still held is ignored until every direction is
					// released.
					if (wasDown && selectedDirection == DirectionalElement.Direction.Down)
					{
						continue;
					}
					else if (wasUp && selectedDirection == DirectionalElement.Direction.Up)
					{
						continue;
					}
					else if (wasRight && selectedDirection == DirectionalElement.Direction.Right)
					{
						continue;
					}
					else if (wasLeft && selectedDirection == DirectionalElement.Direction.Left)
					{
						continue;
					}

					element = GetElementInDirection(selectedDirection.Value);
					if (element != null)
					{
						// The flag is set before the disabled-sprite check, so a refused move also
						// waits for release.
						if (selectedDirection == DirectionalElement.Direction.Down)
						{
							wasDown = true;
						}

						if (selectedDirection == DirectionalElement.Direction.Up)
						{
							wasUp = true;
						}

						if (selectedDirection == DirectionalElement.Direction.Right)
						{
							wasRight = true;
						}

						if (selectedDirection == DirectionalElement.Direction.Left)
						{
							wasLeft = true;
						}

						// A neighbour whose sprite name contains "disabled", compared
						// case-insensitively, leaves selection here and the routine keeps polling.
						UISprite sprite = element.GetComponent<UISprite>();
						if (sprite != null && sprite.spriteName.ToLower().Contains("disabled"))
						{
							continue;
						}

						// Changing the parent's selection is what moves focus, and this routine
						// stops itself straight after.
						ParentViewController.CurrentlySelectedElement = element;

						yield break;
					}

					if (previousDirection == null)
					{
						previousDirection = DirectionalElement.Direction.None;
					}

					if (onDirectionalNavigate != null)
					{
						onDirectionalNavigate(selectedDirection.Value, previousDirection.Value);
					}
				}
				else
				{
					// Releasing all input re-arms every direction for every instance.
					wasDown = false;
					wasUp = false;
					wasLeft = false;
					wasRight = false;
				}
				previousDirection = selectedDirection;
			}
		}

		/// <summary>
		/// The first component found wins, in the order UIButton, UIImageButton, UIInput,
		/// ListViewCell. If none is found, the type stays Unknown and an error is logged, after
		/// which SetFocus and LoseFocus only log errors too.
		/// </summary>
		private void DetermineElementType()
		{
			if (Button != null)
			{
				elementType = ElementType.Button;
			}
			else if (ImageButton != null)
			{
				elementType = ElementType.ImageButton;
			}
			else if (TextInput != null)
			{
				elementType = ElementType.InputField;
			}
			else if (ListViewCell != null)
			{
				elementType = ElementType.ListViewCell;
			}

			if (elementType == ElementType.Unknown)
			{
				Debug.LogError(
					name + " could not automatically determine it's InteractableElement type!"
				);
			}
		}

		/// <summary>
		/// With loseFocusAfter true, an ImageButton skips OnFocus(true) and scales up then back
		/// down, a brief pulse without focus state; the other types ignore the flag.
		/// </summary>
		public void SetFocus(bool loseFocusAfter = false)
		{
			switch (elementType)
			{
				case ElementType.ImageButton:
				{
					SelectableImageButton button = GetComponent<SelectableImageButton>();

					if (!loseFocusAfter)
					{	
						button.OnFocus(true);
					}

					if (button.gameObject.activeInHierarchy && button.isEnabled && scaleWhenFocused)
					{
						// Stopping the running animation first keeps two coroutines from writing
						// localScale at once.
						if (scaleRoutine != null) StopCoroutine(scaleRoutine);
						scaleRoutine = StartCoroutine(ScaleSelectionUp(button, loseFocusAfter));
					}
					break;
				}
				case ElementType.InputField:
				{
					UIInput input = GetComponent<UIInput>();
					input.isSelected = true;
					input.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
					break;
				}
				case ElementType.ListViewCell:
				{
					SendMessage("OnFocus");
					break;
				}
				default:
				{
					Debug.LogError("InteractableElement::SetFocus lacks implementation for " + elementType);

					break;
				}
			}

			if (interactionType == InteractionType.Directional && gameObject.activeInHierarchy)
			{
				// The routine is started by name so that LoseFocus can stop it by the same name;
				// starting it requires the object to be active in the hierarchy.
				StartCoroutine("CheckDirectionalInputRoutine");
			}
		}

		public void LoseFocus()
		{
			switch (elementType)
			{
				case ElementType.ImageButton:
				{
					SelectableImageButton button = GetComponent<SelectableImageButton>();
					button.OnFocus(false);

					if (button.gameObject.activeSelf && button.isEnabled && scaleWhenFocused)
					{
						if (scaleRoutine != null) StopCoroutine(scaleRoutine);
						// StartCoroutine needs an active object, so an inactive one keeps whatever
						// scale it has.
						if (gameObject.activeInHierarchy) scaleRoutine = StartCoroutine(ScaleSelectionDown(button));
					}
					break;
				}
				case ElementType.InputField:
				{
					UIInput input = GetComponent<UIInput>();
					input.isSelected = false;
					input.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
					break;
				}
				case ElementType.ListViewCell:
				{
					SendMessage("OnUnfocus");
					break;
				}
				default:
				{
					Debug.LogError("InteractableElement::LoseFocus lacks implementation for " + elementType);
					break;
				}
			}

			if (interactionType == InteractionType.Directional)
			{
				// Stopping by name ends every running copy of the routine on this component.
				StopCoroutine("CheckDirectionalInputRoutine");
			}
		}

		/// <summary>
		/// Lerps from the current scale to an absolute 1.07 over 0.05 s of unscaled time, so it
		/// also runs while the time scale is 0. At 60 fps, t goes 0, about 0.33, about 0.67, 1.0,
		/// then the loop exits and the end scale is set exactly.
		/// </summary>
		public static IEnumerator ScaleSelectionUp(SelectableImageButton element, bool loseFocusAfter = false)
		{
			float scaleTime = 0.05f;
			float scaleFactor = 1.07f;

			float currentTime = 0;
			Vector3 endScale = Vector3.one * scaleFactor;
			Vector3 startScale = element.transform.localScale;

			while (currentTime <= scaleTime)
			{
				float dt = Time.unscaledDeltaTime;
				element.transform.localScale = Vector3.Lerp(startScale, endScale, currentTime / scaleTime);
				currentTime += dt;
				yield return null;
			}

			element.transform.localScale = endScale;

			if (loseFocusAfter)
			{
				// The follow-up shrink runs on the button's own coroutine host, so it is not
				// tracked in scaleRoutine.
				element.StartCoroutine(ScaleSelectionDown(element));
			}
		}

		/// <summary>
		/// Returns to exactly unit scale from any current scale, with the same 0.05 s unscaled
		/// timing.
		/// </summary>
		public static IEnumerator ScaleSelectionDown(SelectableImageButton element)
		{
			float scaleTime = 0.05f;
			float currentTime = 0;
			Vector3 endScale = Vector3.one;
			Vector3 startScale = element.transform.localScale;

			while (currentTime <= scaleTime)
			{
				float dt = Time.unscaledDeltaTime;
				element.transform.localScale = Vector3.Lerp(startScale, endScale, currentTime / scaleTime);
				currentTime += dt;
				yield return null;
			}

			element.transform.localScale = endScale;
		}

		/// <summary>
		/// Uses the first entry whose direction matches and expects its target to carry a
		/// SelectableImageButton. A disabled target yields null unless the normalSprite check below
		/// lets it through, and null is also returned when no entry matches.
		/// </summary>
		public InteractableElement GetElementInDirection(DirectionalElement.Direction direction)
		{
			foreach (var element in directions)
			{
				if (element.direction == direction)
				{
					SelectableImageButton button = element.element.GetComponent<SelectableImageButton>();
					if (button.isEnabled == false && button.normalSprite != "a")
					{
						return null;
					}
					return element.element;
				}
			}

			return null;
		}
		
		/// <summary>
		/// Forwards the click to the parent as the event name "OnClick"; without a parent it only
		/// logs.
		/// </summary>
		private void OnClick()
		{
			if (ParentViewController == null)
			{
				Debug.Log("But parent is null :(");
				return;
			}

			ParentViewController.InteractableElement_OnEvent(this, "OnClick");
		}

		/// <summary>
		/// Same forwarding as OnClick, but it returns silently when there is no parent.
		/// </summary>
		private void OnInputChanged()
		{
			if (ParentViewController == null)
			{
				return;
			}

			ParentViewController.InteractableElement_OnEvent(this, "OnInputChanged");
		}

		/// <summary>
		/// This and the next three getters call GetComponent on every read and cache nothing.
		/// </summary>
		public UIButton Button
		{
			get
			{
				return GetComponent<UIButton>();
			}
		}

		public UIImageButton ImageButton
		{
			get
			{
				return GetComponent<UIImageButton>();
			}
		}

		public UIInput TextInput
		{
			get
			{
				return GetComponent<UIInput>();
			}
		}

		public ListViewCell ListViewCell
		{
			get
			{
				return GetComponent<ListViewCell>();
			}
		}
	}
}
