/*
 * Shows a "validating purchase" message with animated dots while a purchase receipt check runs,
 * then reports the outcome. Show resets the dialog and arms a 30-second ForceFailed timeout.
 * HandleValdationResponse cancels that timeout, checks the response's trailing serial, grants each
 * listed purchase, and hides the dialog 1.5 seconds later. A static mSelf, set in Awake, lets
 * other code reach the instance, and Show and HandleValdationResponse both check it for null.
 */
using UnityEngine;

public class StoreKitValidationDialog : MonoBehaviour
{
	public static StoreKitValidationDialog mSelf = null;
	public TextMesh m_Caption = null;
	private string m_BaseMessage = "Validating Purchase...\nPlease Wait";
	private int m_Periods = 0;
	private float m_LastPeriod = 0;
	private bool m_FailedCalled = false;
	private bool m_ValidationEnded = false;

	void Awake()
	{
		mSelf = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		Hide();
	}
	
	void Update()
	{
		// The dots stop once a response has arrived or the timeout has fired. Every half second
		// the count steps 0,1,2,3,0... and the caption is rebuilt from the base text plus that
		// many periods.
		if(!m_ValidationEnded && !m_FailedCalled)
		{
			if(m_LastPeriod + 0.5f < Time.time)
			{
				if(m_Periods < 3)
					m_Periods++;
				else
					m_Periods = 0;
				m_LastPeriod = Time.time;
				
				mSelf.m_Caption.text = m_BaseMessage;
				
				for(int i = 0; i < m_Periods; i++)
				{
					mSelf.m_Caption.text += ".";
				}
			}
		}
	}
	
	void OnDestroy() 
	{
		mSelf = null;
	}
	
	public static void Show()
	{
		if(mSelf != null)
		{
			mSelf.gameObject.SetActive(true);
			mSelf.m_Caption.text = mSelf.m_BaseMessage;
			mSelf.m_Periods = 0;
			mSelf.m_LastPeriod = Time.time;
			mSelf.m_FailedCalled = false;
			mSelf.m_ValidationEnded = false;
			mSelf.m_Caption.GetComponent<Renderer>().material.color = Color.white;
			
			// If no response arrives within 30 seconds, ForceFailed shows the failure and hides
			// the dialog.
			mSelf.Invoke("ForceFailed",30);
		}
	}
	
	public static void StartValidation()
	{
		WebInterface.mSelf.StartValidateReceipts();
	}
	
	public void Hide()
	{
		this.gameObject.SetActive(false);
	}
	
	void ShowFailed()
	{
		// The failure text is shown only while the dialog is active, so a failure that arrives
		// after it was hidden changes nothing.
		if(this.gameObject.activeInHierarchy)
		{
			m_Caption.text = "Validation failed\nPlease contact support";
			m_Caption.GetComponent<Renderer>().material.color = Color.red;
		}
	}
	
	void ForceFailed()
	{
		SharedCode.AddIns.LogEvent("StoreKitValidationDialog","ForceFailed");
		m_FailedCalled = true;
		ShowFailed();
		
		this.Invoke("Hide",1.5f);
	}
	
	public static void HandleValdationResponse(string response)
	{
		try
		{
		SharedCode.AddIns.LogEvent("StoreKitValidationDialog","HandleValdationResponse = " + response);
		if(mSelf != null)
		{
			mSelf.CancelInvoke("ForceFailed");
			mSelf.m_ValidationEnded = true;
		}
		// An empty or null response, or the literal "failed", counts as failure.
		if((response == null) || (response == "") || (response == "failed"))
		{
			if(mSelf != null)
				mSelf.ShowFailed();
		}
		else
		{
			// The response is segments joined by "|!|". The last segment must equal what
			// SharedCode.CreateSerial returns for everything before the final separator; for
			// example, "a|2|!|b|1|!|X" needs X to match CreateSerial("a|2|!|b|1"). Each earlier
			// segment is split on '|' into an id and an integer count, and on Android a third
			// field goes to SavePendingConsumable.
			string [] reqParts = response.Split(new string[] {"|!|"},System.StringSplitOptions.RemoveEmptyEntries);
			
			if((reqParts.Length > 1) && (reqParts[reqParts.Length-1] == SharedCode.CreateSerial(response.Substring(0,response.LastIndexOf("|!|")))))
			{
				for(int i = 0; i < reqParts.Length - 1; i++)
				{
					string [] parts = reqParts[i].Split(new char[] {'|'});
					switch(AppGlobal.mBillingMethod)
					{
					case SharedCode.AddIns.BillingMethod.Android:
						{
                        SharedCode.AddIns.HandlePurchase(parts[0], SharedCode.ParseInt(parts[1]));
						AddInsManager.SavePendingConsumable(parts[0],parts[2]);
						}
						break;
					default:
                        SharedCode.AddIns.HandlePurchase(parts[0], SharedCode.ParseInt(parts[1]));
						break;
					}
				}
				
				if(mSelf != null)
					mSelf.m_Caption.text = "Validation Complete!";
			}
			else
			{
				if(mSelf != null)
					mSelf.ShowFailed();
			}
		}
		
		// On Android the pending consumables are validated after any response, successful or not,
		// unless an exception was thrown first.
		switch(AppGlobal.mBillingMethod)
		{
		case SharedCode.AddIns.BillingMethod.Android:
			AddInsManager.mSelf.ValidatePendingConsumables();
			break;
		default:
			break;
		}
		}
		catch(System.Exception e)
		{
			// Errors are uploaded instead of thrown, and the hide below is still scheduled.
			WebInterface.StartUploadError(e);
		}
		
		if(mSelf != null)
			mSelf.Invoke("Hide",1.5f);
	}
}
