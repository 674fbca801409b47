/*
 * Shows queued messages one at a time: Update moves the first queued message into the text and
 * fires Show, then waits for layer 0 to reach MessageIdle before taking the next.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageManager : MonoBehaviour
{
	public static MessageManager sInst;
	
	[SerializeField] private TextAccessor messageText;
	
	private string currentMessage = "";
	
	private List<string> messages;

	private bool showing;
	private Animator anim;
	
	void Awake ()
	{
		Global.Assert (MessageManager.sInst == null, "Singleton fail. Instance already exists: " + MessageManager.sInst);
		MessageManager.sInst = this;

		messages = new List<string>();
		this.anim = this.GetComponent<Animator>();
	}
	
	void Update () 
	{
		if(!showing)
		{
			if(this.messages.Count > 0)
			{
				showing = true;
				this.messageText.text = this.messages[0];
				this.messages.RemoveAt(0);
				anim.SetTrigger("Show");
			}
		}
		else
		{
			if(anim.GetCurrentAnimatorStateInfo(0).IsName("MessageIdle"))
			{
				showing = false;
				currentMessage = "";
			}
		}
	}
	
	public void QueueMessage(string message)
	{
		// currentMessage is the latest queued text, so a repeat is dropped only while something is
		// showing; it clears when display ends.
		if(this.showing && message == currentMessage)
		{
			return;
		}
		
		currentMessage = message;
		this.messages.Add(message);
	}
}
