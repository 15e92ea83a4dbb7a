/*
 * Event payload types for the UI event system: axis movement, a general reusable UI event, drag
 * measurements turned into rates relative to half the dragged size, and the result of an input
 * check.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
	public class AxisEventData : BaseEventData
	{
		// Who triggered the event
		public AxisEventData (EventSystem eventSystem)
			: base (eventSystem)
		{
			moveVector = Vector2.zero;
			moveDir = MoveDirection.None;
		}

		// The raw input vector associated with this event
		public Vector2 moveVector { get; set; }

		// The move direction associated with this event
		public MoveDirection moveDir { get; set; }
	}

	public class UIEventData : BaseEventData
	{
		public UIBehaviour item;
		public bool canceled;
		public PointerEventData pointerEventData;
		public string str1;
		public GameObject go1;
		public DragEventData drag_data;
		
		public UIEventData () : base (null)
		{
		}
		
		/// <summary>
		/// Clears every field except drag_data, so a reused instance keeps its last drag data.
		/// </summary>
		public override void Reset ()
		{
			base.Reset ();
			item = null;
			canceled = false;
			pointerEventData = null;
			str1 = null;
			go1 = null;
		}
	}
	
	// 拖放事件的参数
	public class DragEventData
	{
		public Vector2 size;
		public Vector2 start_pos;
		public Vector2 cur_pos;
		public Vector2 delta;
		
		public DragEventData ()
		{
		}
		
		public Vector2 GetTotalDragRate ()
		{
			return GetDragRate (cur_pos - start_pos);
		}
		
		public Vector2 GetDeltaDragRate ()
		{
			return GetDragRate (delta);
		}
		
		/// <summary>
		/// Divides the offset by half the size on each axis, e.g. size (200,100) and offset
		/// (50,-25) give (0.5,-0.5); a zero or negative size on either axis returns zero instead of
		/// dividing.
		/// </summary>
		private Vector2 GetDragRate (Vector2 offset)
		{
			if (size.x > 0 && size.y > 0) {
				float a = offset.x / (size.x / 2f);
				float b = offset.y / (size.y / 2f);
				return new Vector2 (a, b);
			}
			else {
				return Vector2.zero;
			}
		}           

	} 

	// 聚光点检查结果
	public class CheckInputInfo
	{
		public Vector2 pos;
		public bool can_input;
		
		public CheckInputInfo ()
		{
		}
	}
}
