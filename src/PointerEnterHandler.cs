/*
 * Marks this GameObject as the event's selected object whenever the pointer enters it.
 */
using UnityEngine;  
using UnityEngine.EventSystems;    

public class PointerEnterHandler : MonoBehaviour, IPointerEnterHandler
{   
	
	public void OnPointerEnter(PointerEventData eventData)  
	{  	
    	eventData.selectedObject = gameObject;
	}    
}  
