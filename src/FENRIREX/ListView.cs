/*
 * Builds a scrolling list whose rows come from three delegates: the row count, the cell for a row,
 * and the cell size. UpdateList returns every shown cell to a pool, lays rows out one after
 * another along the scroll direction, sizes an invisible cell spanning the whole content, and
 * hides cells outside the panel. Cells become visible only through DequeueOrCreateListViewCell,
 * which the cell delegate can call to reuse a pooled cell of the same type or instantiate the
 * prefab. Update culls visible cells again every frame against an enlarged panel area. Selection
 * flows from cells through OnCellSelected to onCellSelected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FENRIREX
{
	public class ListView : MonoBehaviour
	{
		public enum ListViewDirection
		{
			Vertical,
			Horizontal
		}

		public delegate int NumberOfRowsForListView(ListView listView);
		public delegate ListViewCell CellForRowAtIndex(ListView listView, int index);

		public delegate Vector2 SizeForCell(ListView listView, int index);

		public delegate void SelectedCellDelegate(ListView listView, ListViewCell cell);

		/// <summary>
		/// Set from UIScrollView.movement; any other movement leaves the default, Vertical, the
		/// enum's first value.
		/// </summary>
		public ListViewDirection Direction { get; protected set; }

		private UIScrollView draggablePanel;
		/// <summary>
		/// Fetched lazily, which also sets Direction, for reads that may come before Awake.
		/// </summary>
		public UIScrollView ScrollView
		{
			get
			{
				if (draggablePanel == null)
				{
					draggablePanel = GetComponent<UIScrollView>();
					if (draggablePanel.movement == UIScrollView.Movement.Horizontal)
					{
						Direction = ListViewDirection.Horizontal;
					}
					if (draggablePanel.movement == UIScrollView.Movement.Vertical)
					{
						Direction = ListViewDirection.Vertical;
					}
				}
				return draggablePanel;
			}
		}

		private UIPanel panel;
		public UIPanel Panel
		{
			get
			{
				if (panel == null)
				{
					panel = GetComponent<UIPanel>();
				}
				return panel;
			}
		}

		/// <summary>
		/// Cells in the pool are inactive and reusable, while visibleCells holds those handed out
		/// since the last UpdateList. A cell sits in only one of the two lists at a time.
		/// </summary>
		protected List<ListViewCell> cellPool = new List<ListViewCell>();
		protected List<ListViewCell> visibleCells = new List<ListViewCell>();

		protected ListViewCell selectedCell;
		/// <summary>
		/// Assigning goes through OnCellSelected, so setting this also fires onCellSelected.
		/// </summary>
		public ListViewCell SelectedCell
		{
			get
			{
				return selectedCell;
			}
			set
			{
				OnCellSelected(value);
			}
		}

		public NumberOfRowsForListView numberOfRowsForListView;
		public CellForRowAtIndex cellForRowAtIndex;
		public SizeForCell sizeForCell;

		/// <summary>
		/// The empty default lets OnCellSelected call it without a null check until OnDestroy
		/// clears it.
		/// </summary>
		public SelectedCellDelegate onCellSelected = delegate(ListView listView, ListViewCell cell) { };
		
		public bool allowUserInteraction = true;

		public Vector2 cellOffset = Vector2.zero;
		/// <summary>
		/// Scales only the culling area used in Update, so 1.5 adds a quarter of the panel size on
		/// each side. For example, a 400×300 panel culls against 600×450, spanning x from -100 to
		/// 500 and y from 75 to -375.
		/// </summary>
		public float panelBoundsModifier = 1.5f;

		private GameObject contentSizeCell;

		/// <summary>
		/// UpdateList uses the draggablePanel field directly, so it relies on this Awake having
		/// run.
		/// </summary>
		private void Awake()
		{
			draggablePanel = GetComponent<UIScrollView>();

			if (draggablePanel.movement == UIScrollView.Movement.Horizontal)
			{
				Direction = ListViewDirection.Horizontal;
			}

			if (draggablePanel.movement == UIScrollView.Movement.Vertical)
			{
				Direction = ListViewDirection.Vertical;
			}
		}

		/// <summary>
		/// Drops the delegates so the destroyed list no longer holds their targets.
		/// </summary>
		private void OnDestroy()
		{
			numberOfRowsForListView = null;
			cellForRowAtIndex = null;
			sizeForCell = null;
			onCellSelected = null;
		}

		public virtual void Update()
		{
			// The panel area is taken as having its top-left corner at the origin and extending
			// right and down.
			Vector2 panelSize = new Vector3(Panel.GetViewSize().x, Panel.GetViewSize().y);
			Bounds panelBounds = new Bounds(
				new Vector3(panelSize.x / 2, -panelSize.y / 2),
				panelSize * panelBoundsModifier
			);

			foreach (var c in visibleCells)
			{
				// We don't want to cull the dummy content size cell.
				int specifiedIndex = -1;
				// The cell's GameObject name is read as its row index for sizeForCell, so culling
				// depends on cells being named by row.
				int.TryParse(c.name, out specifiedIndex);

				bool visible = true;
				
				if (specifiedIndex > -1)
				{
					//Global Pos of the cell
					Vector3 worldPos = c.transform.localPosition + ScrollView.transform.localPosition;

					//Calculate the bounding box of the cell
					Vector2 cellSize = sizeForCell(this, specifiedIndex);
					Bounds cellBounds = new Bounds(worldPos, cellSize);

					//If outside of clamping boundaries, hide
					if (!panelBounds.Intersects(cellBounds))
					{
						visible = false;
					}
				}

				// Hidden cells stay in visibleCells and can be shown again on a later frame.
				c.SetState(visible);
			}
		}

		/// <summary>
		/// If any delegate is missing, the method logs and returns before touching any cell.
		/// </summary>
		public void UpdateList()
		{
			if (numberOfRowsForListView == null)
			{
				Debug.LogError(gameObject.name + "::UpdateList error: No delegate supplied for NumberOfRowsForListView");
				return;
			}
			if (cellForRowAtIndex == null)
			{
				Debug.LogError(gameObject.name + "::UpdateList error: No delegate supplied for CellForRowAtIndex");
				return;
			}
			if (sizeForCell == null)
			{
				Debug.LogError(gameObject.name + "::UpdateList error: No delegate supplied for SizeForCell");
				return;
			}

			// Recycled cells stay active here; only those not reused during layout are deactivated
			// after the loop.
			foreach (var cell in visibleCells)
			{
				cell.ResetToDefaultValues();
				cellPool.Add(cell);
			}

			// The old selection is cleared because its cell may be recycled. The check near the
			// end restores the highlight only if a cell was selected while the rows were being
			// built.
			if (selectedCell != null)
			{
				selectedCell.IsSelected = false;
				selectedCell = null;
			}

			visibleCells.Clear();

			int numRows = numberOfRowsForListView(this);
			
			
			// The first visibility pass uses the plain panel area, without panelBoundsModifier.
			Vector2 panelSize = new Vector3(Panel.GetViewSize().x, Panel.GetViewSize().y);
			Bounds panelBounds = new Bounds(
				new Vector3(panelSize.x / 2, -panelSize.y / 2),
				panelSize
			);

			Vector2 contentSize = ComputeContentSize();

			CreateOrUpdateContentSizeCell(contentSize);

			// contentSize now becomes the running offset, so each row is placed after the total of
			// the rows before it.
			contentSize = Vector2.zero;
			for (int i = 0; i < numRows; i++)
			{
				Vector2 cellSize = sizeForCell(this, i);

				Vector3 targetPos = Vector3.zero;
				// For example, with a panel 400 wide and rows of 300×50 and 300×80, row 0 goes to
				// (50, 0) and row 1 to (50, -50), and the running height reaches 130. Horizontal
				// rows are instead centred vertically by -(panelHeight - cellHeight) / 2.
				if (Direction == ListViewDirection.Vertical)
				{
					targetPos = new Vector3(
						(panelSize.x - cellSize.x) / 2,
						-contentSize.y, 0
					);
				}
				else
				{
					targetPos = new Vector3(
						contentSize.x, -(panelSize.y - cellSize.y) / 2, 0
					);
				}

				if (Direction == ListViewDirection.Horizontal)
				{
					contentSize.x += cellSize.x;
					if (contentSize.y < cellSize.y)
					{
						contentSize.y = cellSize.y;
					}
				}
				else
				{
					if (contentSize.x < cellSize.x)
					{
						contentSize.x = cellSize.x;
					}
					contentSize.y += cellSize.y;
				}

				targetPos.x += cellOffset.x;
				targetPos.y += cellOffset.y;
				
				// The cell is requested after its position is computed, so a null row still takes
				// up space.
				ListViewCell cell = cellForRowAtIndex(this, i);

				if (cell == null)
				{
					continue;
				}

				cell.transform.localPosition = targetPos;

				if (cell.interactableElement == null)
				{
					continue;
				}

				// The row index becomes the tab order, and -1 takes the cell out of tabbing.
				if (allowUserInteraction)
				{
					cell.interactableElement.tabIndex = i;
				}
				else
				{
					cell.interactableElement.tabIndex = -1;
				}
			}

			// Only cells left in the pool, which were not reused by any row, are hidden here.
			cellPool.ForEach(x => x.gameObject.SetActive(false));
			cellPool.ForEach(x => { if (x.interactableElement != null) x.interactableElement.tabIndex = -1; });

			// Cells whose name does not give an index above -1 are always shown.
			foreach (var c in visibleCells)
			{
				int cellIndex = -1;
				int.TryParse(c.name, out cellIndex);

				if (cellIndex > -1)
				{
					//Calculate the bounding box of the cell
					Vector3 worldPos = c.transform.localPosition;
					Vector2 cellSize = sizeForCell(this, cellIndex);
					Bounds cellBounds = new Bounds(worldPos, cellSize);
					
					//If outside of clamping boundaries, hide
					if (!panelBounds.Intersects(cellBounds))
					{ 
						c.gameObject.SetActive(false);
					}
					else
					{
						c.gameObject.SetActive(true);
					}
				}
				else
				{
					c.gameObject.SetActive(true);
				}
			}

			if (selectedCell != null)
			{
				selectedCell.IsSelected = true;
			}

			draggablePanel.ResetPosition();
		}

		/// <summary>
		/// Horizontal lists add widths and keep the tallest height, and vertical lists do the
		/// reverse. For example, rows of 100×40 and 120×60 give (220, 60) horizontally and (120,
		/// 100) vertically. The delegates are called again in the layout loop, so they must return
		/// the same values both times.
		/// </summary>
		private Vector2 ComputeContentSize()
		{
			int numRows = numberOfRowsForListView(this);

			Vector2 contentSize = Vector2.zero;

			for (int i = 0; i < numRows; i++)
			{
				Vector2 cellSize = sizeForCell(this, i);

				if (Direction == ListViewDirection.Horizontal)
				{
					contentSize.x += cellSize.x;
					if (contentSize.y < cellSize.y)
					{
						contentSize.y = cellSize.y;
					}
				}
				else
				{
					if (contentSize.x < cellSize.x)
					{
						contentSize.x = cellSize.x;
					}
					contentSize.y += cellSize.y;
				}
			}

			return contentSize;
		}

		/// <summary>
		/// Creates, only once, a child spanning the whole content with a collider, widget,
		/// rigidbody and UIDragScrollView, so a drag anywhere over the content scrolls the list. It
		/// is never added to visibleCells, so it is neither pooled nor culled.
		/// </summary>
		private ListViewCell CreateOrUpdateContentSizeCell(Vector2 contentSize)
		{
			BoxCollider contentSizeCellCollider = null;
			UIWidget contentSizeCellWidget = null;
			Rigidbody contentSizeCellBody = null;

			UIDragScrollView contentSizeCellDragScrollView = null;

			ListViewCell contentSizeCellItem = null;
			
			if (contentSizeCell == null)
			{
				contentSizeCell = new GameObject("ContentSize cell");
				contentSizeCell.transform.parent = transform;
				contentSizeCell.transform.localPosition = Vector3.zero;
				contentSizeCell.transform.localScale = Vector3.one;
				contentSizeCell.layer = gameObject.layer;

				contentSizeCellCollider = contentSizeCell.AddComponent<BoxCollider>();
				contentSizeCellWidget = contentSizeCell.AddComponent<UIWidget>();
				contentSizeCellBody = contentSizeCell.AddComponent<Rigidbody>();
				contentSizeCellDragScrollView = contentSizeCell.AddComponent<UIDragScrollView>();
				contentSizeCellItem = contentSizeCell.AddComponent<ListViewCell>();
			}
			else
			{
				contentSizeCellCollider = contentSizeCell.GetComponent<BoxCollider>();
				contentSizeCellWidget = contentSizeCell.GetComponent<UIWidget>();
				contentSizeCellBody = contentSizeCell.GetComponent<Rigidbody>();
				contentSizeCellDragScrollView = contentSizeCell.GetComponent<UIDragScrollView>();
				contentSizeCellItem = contentSizeCell.GetComponent<ListViewCell>();
			}
			
			// An empty list gets a 0.01 size instead of zero. The widget size is cast to int,
			// which truncates, so 0.01 becomes 0 and 250.7 becomes 250.
			if (contentSize == Vector2.zero)
			{
				contentSize = new Vector2(0.01f, 0.01f);
			}

			contentSizeCellCollider.size = new Vector3(contentSize.x, contentSize.y, 1);
			// Centring at half the size with y negated makes the box run right and down from the
			// origin, matching the TopLeft pivot.
			contentSizeCellCollider.center = new Vector3(contentSize.x, -contentSize.y, 0) * 0.5f;

			contentSizeCellWidget.pivot = UIWidget.Pivot.TopLeft;
			contentSizeCellWidget.width = (int)contentSize.x;
			contentSizeCellWidget.height = (int)contentSize.y;
			contentSizeCellWidget.autoResizeBoxCollider = true;

			// Kinematic without gravity, so physics never moves it.
			contentSizeCellBody.isKinematic = true;
			contentSizeCellBody.useGravity = false;

			contentSizeCellDragScrollView.scrollView = GetComponent<UIScrollView>();

			contentSizeCellItem.width = contentSize.x;
			contentSizeCellItem.height = contentSize.y;

			return contentSizeCellItem;
		}

		/// <summary>
		/// Cells are matched by runtime type only, not by prefab, so prefabs that share one
		/// ListViewCell class are interchangeable here.
		/// </summary>
		public ListViewCell DequeueOrCreateListViewCell(ListViewCell cellPrefab)
		{
			if (cellPool.Count > 0)
			{
				ListViewCell cell = null;

				int i = 0;
				for (i = 0; i < cellPool.Count; i++)
				{
					cell = cellPool[i];

					if (cell.GetType() != cellPrefab.GetType())
					{
						continue;
					}
					else
					{
						break;
					}
				}

				// The loop ran past the end without a break, so no pooled cell matched.
				if (i == cellPool.Count)
				{
					cell = null;
				}

				if (cell != null)
				{
					// Reused cells keep the OnCellSelected subscription they received when first
					// instantiated.
					cellPool.RemoveAt(i);
					cell.gameObject.SetActive(true);
					visibleCells.Add(cell);
					return cell;
				}
			}

			if (cellPrefab != null)
			{
				// Only new instances subscribe, which keeps each cell subscribed exactly once.
				// UpdateList sets the position afterwards.
				ListViewCell cell = (ListViewCell)Instantiate(cellPrefab);
				cell.OnCellSelected += OnCellSelected;

				cell.transform.parent = transform;
				cell.transform.localRotation = Quaternion.identity;
				cell.transform.localScale = Vector3.one;

				visibleCells.Add(cell);

				return cell;
			}

			// Returned when no pooled cell matches and no prefab is given.
			return null;
		}

		/// <summary>
		/// Keeps a single selection: the previous cell is unhighlighted, the new one is
		/// highlighted, and null simply clears it. The listener is notified every time, even when
		/// the same cell is selected again.
		/// </summary>
		private void OnCellSelected(ListViewCell cell)
		{
			if (selectedCell != null)
			{
				selectedCell.IsSelected = false;
			}
			selectedCell = cell;

			if (selectedCell != null)
			{
				selectedCell.IsSelected = true;
			}
			onCellSelected(this, cell);
		}
	}
}
