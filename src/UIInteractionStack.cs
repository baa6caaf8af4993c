/*
 * Keeps two ordered stacks of input filters, one for mouse and one for controller, and routes
 * input only through the active one. Each event goes from the topmost filter downward until one
 * claims it. For mouse and highlight events, the filters below the claimant get a blank or block
 * call instead. Switching stacks notifies only filters present in just one stack, and adding or
 * removing a filter notifies it only when its stack is active. Selectables are mapped to
 * registered UI cameras by layer, and all dispatch can be paused.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using JalreFen;

public class UIInteractionStack : Singleton<UIInteractionStack> {

	public enum ButtonPressType
	{
		PressDown, Release, Held
	}

	public enum PressedButton
	{
		ConfirmButton, BackButton, TopActionButton, SideActionButton,
		LeftBumper, RightBumper, LeftTriggerDigital, RightTriggerDigital,
		ClickLeftStick, ClickRightStick,
		StartButton,SelectButton,
		KeyboardUpOrW,
		KeyboardDownOrS,
		KeyboardLeftOrA,
		KeyboardRightOrD,
		KeyboardSpace,
		KeyboardCtrl,
		KeyboardTab,
		KeyboardLeftShift,
		KeyboardH,
		Keyboard1,Keyboard2,Keyboard3,Keyboard4,Keyboard5,Keyboard6,
		KeyboardZ
	}

	public enum StandardAxis
	{
		LeftStick,RightStick,LeftStickDigitalOnly,LeftStickAnalogOnly,Accelerometer
	}

	public enum StackEntryType
	{
		CurrentSceneLevel,CrossSceneLevel
	}

	/// <summary>
	/// PassEventThrough lets the next lower filter see the event, and either block value stops it;
	/// the dispatchers here treat both block values alike.
	/// </summary>
	public enum EventResponse
	{
		PassEventThrough,BlockEventPass,BlockEventFinishFrame
	}

	public class ButtonInputEvent
	{
		public PressedButton m_buttonPressed;
		public ButtonPressType m_actionType;
		public bool m_repeat;
	}

	public class AxisInputEvent
	{
		public StandardAxis m_axis;
		public Vector2 m_axisValue;
		public Vector2Int m_axisValueDigital;
		public bool m_axisValueRepeat;
		public Vector2Int m_axisValueDigitalIfChanged;
	}

	public enum MouseButtonType
	{
		NotPressed,
		ReleasedThisFrame,
		PressedDownThisFrame,
		Held
	}

	public class MouseStatusEvent
	{
		public Vector2 m_screenPosition;
		public Vector2 m_delta;
		public MouseButtonType m_leftMouseButton;
		public MouseButtonType m_rightMouseButton;
		public MouseButtonType m_middleMouseButton;
		public float m_mouseWheelDelta;
	}

	public enum MouseVisibility
	{
		Visible,HiddenAndBlock,VisibleAndBlock
	}

	/// <summary>
	/// Two lists, each sorted ascending by sort equivalence. Index order runs through the scene
	/// entries and then the cross-scene entries, so every cross-scene filter sits above every scene
	/// filter when dispatching from the top.
	/// </summary>
	public class UIInteractionStackList
	{
		List<UIInteractionFilter> m_sceneStack = new List<UIInteractionFilter>();
		List<UIInteractionFilter> m_systemStack = new List<UIInteractionFilter>();

		/// <summary>
		/// Set by Add and Remove; dispatchers clear it before a filter call so they can detect a
		/// filter changing the stack while handling an event.
		/// </summary>
		private bool m_hasChanged;

		public void Add(UIInteractionFilter uif)
		{
			m_hasChanged = true;

			var level = uif.GetSortEquivalence();
			
			if(uif.GetEntryType() == UIInteractionStack.StackEntryType.CrossSceneLevel)
			{
				// Inserts before the first entry with a strictly greater level, so a new filter
				// lands above existing equals. Example: levels 1,2,2,5 plus a new 2 gives index 3,
				// so the new filter is reached before the older 2s.
				var newLocation = m_systemStack.Count;
				for(int i=0;i<m_systemStack.Count;i++)
				{
					if(m_systemStack[i].GetSortEquivalence()>level)
					{
						newLocation = i;
						break;
					}
				}

				m_systemStack.Insert(newLocation,uif);
			}
			else
			{
				var newLocation = m_sceneStack.Count;
				for(int i=0;i<m_sceneStack.Count;i++)
				{
					if(m_sceneStack[i].GetSortEquivalence()>level)
					{
						newLocation = i;
						break;
					}
				}

				m_sceneStack.Insert(newLocation,uif);
			}
		}

		public void Remove(UIInteractionFilter uif)
		{
			m_hasChanged = true;

			if(uif.GetEntryType() == UIInteractionStack.StackEntryType.CrossSceneLevel)
			{
				m_systemStack.Remove(uif);
			}
			else
			{
				m_sceneStack.Remove(uif);
			}
		}

		/// <summary>
		/// Removes null entries from the scene list only.
		/// </summary>
		public void Clean()
		{
			while(m_sceneStack.Contains(null))
			{
				m_sceneStack.Remove(null);
			}
		}

		public int GetNumEntries()
		{
			return m_sceneStack.Count + m_systemStack.Count;
		}

		public bool Contains(UIInteractionFilter uif)
		{
			if(uif.GetEntryType() == UIInteractionStack.StackEntryType.CrossSceneLevel)
			{
				return m_systemStack.Contains(uif);
			}

			return m_sceneStack.Contains(uif);
		}

		/// <summary>
		/// Indexes past the scene count continue into the cross-scene list; e.g. with 3 scene and 2
		/// cross-scene entries, index 4 is cross-scene entry 1.
		/// </summary>
		public UIInteractionFilter GetByIndex(int index)
		{
			var allScene = m_sceneStack.Count;
			if(index>=allScene)
			{
				var subIndex = index - allScene;
				return m_systemStack[subIndex];
			}

			return m_sceneStack[index];
		}

		public void MarkUnchanged()
		{
			m_hasChanged = false;
		}

		public bool HasChanged()
		{
			return m_hasChanged;
		}
	}

	bool m_isPaused = false;

	UIInteractionStackList m_currentInteractionFiltersMouse = new UIInteractionStackList();
	UIInteractionStackList m_currentInteractionFiltersController = new UIInteractionStackList();
	List<UIInteractionCamera> m_uiInteractionCameras = new List<UIInteractionCamera>();
	UIInteractionStackList m_currentStack;

	/// <summary>
	/// The mouse stack is active until ChangeStack selects the controller stack.
	/// </summary>
	private void Awake()
	{
		m_currentStack = m_currentInteractionFiltersMouse;
	}

	void OnEnable () {
	}

	void OnDisable () {
	}

	bool m_showDebugInfo = false;

	/// <summary>
	/// Lists the active stack bottom first, shown only when m_showDebugInfo is set.
	/// </summary>
	private void OnGUI()
	{
		if(m_showDebugInfo)
		{
			string name = "CONTROLLER STACK";
			if(m_currentStack==m_currentInteractionFiltersMouse)
			{
				name = "MOUSE STACK";
			}
			GUILayout.BeginArea(new Rect(640,0,640,720));
			GUILayout.Label(name);
			var entryCount = m_currentStack.GetNumEntries();
			for(int i=0;i<entryCount;i++)
			{
				var entry = m_currentStack.GetByIndex(i);
				GUILayout.Label(entry.name+" ("+entry.GetType()+")");
			}
			GUILayout.EndArea();
		}
	}

	private void CleanStack()
	{
		m_currentInteractionFiltersMouse.Clean();
		m_currentInteractionFiltersController.Clean();
	}

	void Update () 
	{	
	}

	/// <summary>
	/// Leave notices go out before enter notices. A filter present in both stacks gets neither, so
	/// its state carries over.
	/// </summary>
	private void SwitchStackTo(UIInteractionStackList newList, UIInteractionStackList oldList)
	{
		CleanStack();

		var numOld = oldList.GetNumEntries();
		for(int i=0;i<numOld;i++)
		{
			var uif = oldList.GetByIndex(i);
			if(newList.Contains(uif)==false)
			{
				uif.OnLeaveInputStack();
			}
		}

		var numNew = newList.GetNumEntries();
		for(int i=0;i<numNew;i++)
		{
			var uif = newList.GetByIndex(i);
			if(oldList.Contains(uif)==false)
			{
				uif.OnEnterInputStack();
			}
		}
	}

	public bool IsControllerStack()
	{
		return m_currentStack == m_currentInteractionFiltersController;
	}

	public void ChangeStack(bool toMouse)
	{
		if(toMouse)
		{
			if(m_currentStack!=m_currentInteractionFiltersMouse)
			{
				// The active stack is switched before notifying, so filters see the new stack as
				// current during their callbacks.
				m_currentStack = m_currentInteractionFiltersMouse;
				SwitchStackTo(m_currentInteractionFiltersMouse,m_currentInteractionFiltersController);
			}
		}
		else
		{
			if(m_currentStack!=m_currentInteractionFiltersController)
			{
				m_currentStack = m_currentInteractionFiltersController;
				SwitchStackTo(m_currentInteractionFiltersController,m_currentInteractionFiltersMouse);
			}
		}
	}

	/// <summary>
	/// Walks from the top. VisibleAndBlock stops with visible, HiddenAndBlock stops with hidden,
	/// and Visible defers to lower filters; an empty stack or no blocking answer means visible.
	/// </summary>
	public bool IsMouseVisible()
	{
		CleanStack();
		bool visible = true;
		if(m_currentStack.GetNumEntries()>0)
		{
			for(int i=m_currentStack.GetNumEntries()-1;i>=0;i--)
			{
				m_currentStack.MarkUnchanged();
				var response = m_currentStack.GetByIndex(i).IsMouseVisible();

				if(response == MouseVisibility.VisibleAndBlock)
				{
					break;
				}
				else if(response == MouseVisibility.HiddenAndBlock)
				{
					visible = false;
					break;
				}
			}
		}

		return visible;
	}

	public void SendMouseEvent(MouseStatusEvent mse)
	{
		// While paused, events are dropped without cleaning the stacks or reaching any filter.
		if(m_isPaused)
		{
			return;
		}

		CleanStack();

		if(m_currentStack.GetNumEntries()>0)
		{
			bool blocked = false;
			// Once a filter claims the event, every lower filter gets SendMouseBlank instead.
			for(int i=m_currentStack.GetNumEntries()-1;i>=0;i--)
			{
				if(!blocked)
				{
					m_currentStack.MarkUnchanged();
					var response = m_currentStack.GetByIndex(i).SendMouseEvent(mse);
					if(response != EventResponse.PassEventThrough)
					{
						blocked = true;
					}
					// If the filter changed the stack, the loop restarts at the new top with
					// blocked set. i becomes the count, and the loop's decrement makes it count-1,
					// so every filter, including the one that just handled the event, gets
					// SendMouseBlank.
					if(m_currentStack.HasChanged())
					{
						blocked = true;
						i = m_currentStack.GetNumEntries();
					}
				}
				else
				{
					m_currentStack.GetByIndex(i).SendMouseBlank();
				}
			}
		}
	}

	/// <summary>
	/// Stops at the first claiming filter or at a stack change; lower filters get no notice.
	/// </summary>
	public void SendButtonEvent(ButtonInputEvent biu)
	{
		if(m_isPaused)
		{
			return;
		}

		CleanStack();

		if(m_currentStack.GetNumEntries()>0)
		{
			for(int i=m_currentStack.GetNumEntries()-1;i>=0;i--)
			{
				{
					m_currentStack.MarkUnchanged();
					var response = m_currentStack.GetByIndex(i).SendButtonEvent(biu);
					if(response != EventResponse.PassEventThrough)
					{
						break;
					}
					if(m_currentStack.HasChanged())
					{
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Follows the same pattern as SendMouseEvent, with SendHighlightBlock going to the filters
	/// below the claimant.
	/// </summary>
	public void SendControllerHighlightStart()
	{
		if(m_isPaused)
		{
			return;
		}

		CleanStack();

		if(m_currentStack.GetNumEntries()>0)
		{
			bool blocked = false;
			for(int i=m_currentStack.GetNumEntries()-1;i>=0;i--)
			{
				if(!blocked)
				{
					m_currentStack.MarkUnchanged();
					var response = m_currentStack.GetByIndex(i).SendHighlightPass();
					if(response != EventResponse.PassEventThrough)
					{
						blocked = true;
					}
					if(m_currentStack.HasChanged())
					{
						blocked = true;
						i = m_currentStack.GetNumEntries();
					}
				}
				else
				{
					m_currentStack.GetByIndex(i).SendHighlightBlock();
				}
			}
		}
	}

	/// <summary>
	/// Stops at the first claiming filter; stack changes are not checked here.
	/// </summary>
	public void SendAxisEvent(AxisInputEvent aie)
	{
		if(m_isPaused)
		{
			return;
		}

		CleanStack();

		if(m_currentStack.GetNumEntries()>0)
		{
			for(int i=m_currentStack.GetNumEntries()-1;i>=0;i--)
			{
				{
					var response = m_currentStack.GetByIndex(i).SendAxisEvent(aie);
					if(response != EventResponse.PassEventThrough)
					{
						break;
					}
				}
			}
		}
	}

	public List<UIInteractionCamera> GetAllCameras()
	{
		return m_uiInteractionCameras;
	}

	/// <summary>
	/// Returns the first registered camera whose layer mask has the selectable's layer bit, e.g.
	/// layer 5 tests bit value 32. Registration order settles overlaps, and null means no camera
	/// covers the layer.
	/// </summary>
	public UIInteractionCamera GetCameraFor(UISelectable selectable)
	{
		foreach(var cam in m_uiInteractionCameras)
		{
			if((1<<selectable.gameObject.layer & (int)cam.GetLayerMask()) != 0)
			{
				return cam;
			}
		}
		return null;
	}

	public UIInteractionCamera GetCameraFor(int layer)
	{
		foreach(var cam in m_uiInteractionCameras)
		{
			if((1<<layer & (int)cam.GetLayerMask()) != 0)
			{
				return cam;
			}
		}
		return null;
	}

	public void RegisterCamera(UIInteractionCamera camera)
	{
		m_uiInteractionCameras.Add(camera);
	}

	public void RemoveCamera(UIInteractionCamera camera)
	{
		m_uiInteractionCameras.Remove(camera);
	}

	/// <summary>
	/// The filter is told it entered only when the mouse stack is active; otherwise it hears on the
	/// next switch to that stack.
	/// </summary>
	public void AddUIInteractionFilterMouse(UIInteractionFilter filter)
	{
		m_currentInteractionFiltersMouse.Add(filter);

		if(m_currentStack==m_currentInteractionFiltersMouse)
		{
			filter.OnEnterInputStack();
		}
	}

	public void AddUIInteractionFilterController(UIInteractionFilter filter)
	{
		m_currentInteractionFiltersController.Add(filter);
		if(m_currentStack == m_currentInteractionFiltersController)
		{
			filter.OnEnterInputStack();
		}
	}

	/// <summary>
	/// The leave notice is sent only when the mouse stack is active.
	/// </summary>
	public void RemoveUIInteractionFilterMouse(UIInteractionFilter filter)
	{
		m_currentInteractionFiltersMouse.Remove(filter);
		if(m_currentStack == m_currentInteractionFiltersMouse)
		{
			filter.OnLeaveInputStack();
		}
	}

	public void RemoveUIInteractionFilterController(UIInteractionFilter filter)
	{
		m_currentInteractionFiltersController.Remove(filter);
		if(m_currentStack == m_currentInteractionFiltersController)
		{
			filter.OnLeaveInputStack();
		}
	}

	/// <summary>
	/// While paused, the mouse, button, highlight and axis dispatchers return immediately.
	/// </summary>
	public void SetPaused(bool paused)
	{
		m_isPaused = paused;
	}
}

internal static class UIEnumExtensions
{
	/// <summary>
	/// True for the two down states: held, or pressed this frame.
	/// </summary>
	public static bool IsDown(this UIInteractionStack.MouseButtonType mbt)
	{
		switch(mbt)
		{
			case UIInteractionStack.MouseButtonType.Held:
			case UIInteractionStack.MouseButtonType.PressedDownThisFrame:
			{
				return true;
			}
		}
		return false;
	}
}
