/*
 * Turns hover and keyboard or controller selection into one OnSelected event. Start attaches an
 * EventTrigger with a PointerEnter entry and a Select entry. Each entry forwards the relevant
 * GameObject to the subscribers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace NorvaDex {
	public class ButtonSelected : MonoBehaviour
	{
		/// <summary>
		/// Receives the hovered object for pointer events and the event system's selected object
		/// for Select events.
		/// </summary>
		public event SelectEvent OnSelected;
		
		
		// Use this for initialization
		void Start () {
			
			// Add event triggers
			EventTrigger eventTrigger = gameObject.AddComponent<EventTrigger>();
			
			// OnPointerEnter 
			EventTrigger.Entry pointEnter = new EventTrigger.Entry();
			pointEnter.eventID = EventTriggerType.PointerEnter;
			pointEnter.callback = new EventTrigger.TriggerEvent();
			UnityEngine.Events.UnityAction<BaseEventData> pointEnterCallback = new UnityEngine.Events.UnityAction<BaseEventData>( OnPointerEnter );
			pointEnter.callback.AddListener( pointEnterCallback );
			
			// OnSelected
			EventTrigger.Entry selected = new EventTrigger.Entry();
			selected.eventID = EventTriggerType.Select;
			selected.callback = new EventTrigger.TriggerEvent();
			UnityEngine.Events.UnityAction<BaseEventData> selectedCallback = new UnityEngine.Events.UnityAction<BaseEventData>( OnSelectedEvent );
			selected.callback.AddListener( selectedCallback );
			
			// The triggers list of a freshly added EventTrigger may be null, so it is created
			// before the two entries are added.
			if( eventTrigger.triggers == null ) eventTrigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();
			eventTrigger.triggers.Add( pointEnter );
			eventTrigger.triggers.Add( selected );
		}
		
		void OnPointerEnter(BaseEventData eventData) {
			// Only pointer data carries pointerEnter, so any other event data reaching this
			// handler is ignored.
			PointerEventData pointerEventData = eventData as PointerEventData;
			if(pointerEventData == null) return;
			
			if(OnSelected != null)
			{
				// pointerEnter is the object the pointer actually entered. It can be a child of
				// this button rather than the button itself.
				OnSelected(pointerEventData.pointerEnter);
			}
		}
		
		void OnSelectedEvent(BaseEventData eventData) {
			
			if(OnSelected != null)
			{
				OnSelected(eventData.selectedObject);
			}
		}
		
		/// <summary>
		/// Subscribers take the GameObject that became hovered or selected.
		/// </summary>
		public delegate void SelectEvent(GameObject selected);
	}
}
