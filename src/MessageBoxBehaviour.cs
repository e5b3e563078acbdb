/*
 * Drives one reusable modal dialog. Show stores the callbacks, fills the message and labels, and
 * picks which button groups are visible for the chosen type. If the box is closed, it scales the
 * contents up and fades in a dark backdrop. Buttons and keys end in Hide, which reverses the
 * animation and parks the box off screen. Confirm and cancel then pass their result to OnComplete,
 * while the rate buttons write the answer to the save game instead.
 */
using UnityEngine;

public class MessageBoxBehaviour : MonoBehaviour
{
	public enum MSGBOX_TYPE
	{
		OK = 1,
		YES_NO = 2,
		RATE = 3,
		TEXT = 4
	}
	
	public enum MSGBOX_RESULT
	{
		CONFIRM = 1,
		CANCEL
	}
	
	public const float RATE_WAIT_TIME = 5.0f;
	public MSGBOX_TYPE MsgBoxType = MSGBOX_TYPE.OK;
	public MSGBOX_RESULT MsgBoxResult = MSGBOX_RESULT.CANCEL;
	
	public GameObject GoButtonConfirm;
	public GameObject GoButtonCancel;
	public GameObject GoButtonOK;
	public GameObject GoRate;
	public GameObject GoTextInput;
	public Transform transMessageBox;
	public Transform transBlackBack;
	public Transform transContents;
	public tk2dSlicedSprite spriteBlackBack;
	public tk2dTextMesh textMessage;
	public tk2dTextMesh LabelButtonConfirm;
	public tk2dTextMesh LabelButtonCancel;
	public tk2dTextMesh LabelButtonOK;
	public tk2dTextMesh LabelMessageRate;
	public tk2dTextMesh LabelTextCursor;
	public Keytk2dUITextInput TextInput;
	public TweenSequence TweenTextCursor;
	
	[HideInInspector]
	public bool isActive = false;
	
	/// <summary>
	/// Replaced on every Show, so an earlier dialog's callback is dropped when a new one opens.
	/// </summary>
	public System.Action<MSGBOX_RESULT> OnComplete = null;
	public System.Action OnClickedOusideButtons = null;
	
	/// <summary>
	/// Set by the yes rating button so that OnApplicationPause closes the box when the app resumes.
	/// </summary>
	private bool ratingWaitingForReturn = false;
	/// <summary>
	/// When true, Hide ignores calls without forceClose, so clicks still run their callbacks but
	/// leave the box open.
	/// </summary>
	private bool stayOpen = false;
	/// <summary>
	/// The shrink and the fade of the last Hide; a Show while they run stops them.
	/// </summary>
	private GoTween hideTween = null;
	private GoTween hideBackTween = null;
	
	public void Show(MSGBOX_TYPE theType, string message = "", string buttonOKConfirm = "", string buttonCancel = "", System.Action<MSGBOX_RESULT> doOnComplete = null, System.Action onClickedOutsideButtons = null, bool dontCloseOnClick = false)
	{
		MsgBoxType = theType;
		OnComplete = doOnComplete;
		OnClickedOusideButtons = onClickedOutsideButtons;
		stayOpen = dontCloseOnClick;
		bool isClosing = hideTween != null && hideTween.state == GoTweenState.Running;
		if (isClosing)
		{
			hideTween.destroy();
			hideBackTween.destroy();
		}
		
		textMessage.text = message;
		textMessage.Commit();
		isActive = true;
		
		switch (MsgBoxType)
		{
		case MSGBOX_TYPE.OK:
			// An empty label falls back to the localised text; maxChars is then sized to the label
			// so the whole string fits.
			if (buttonOKConfirm.Length == 0)
			{
				buttonOKConfirm = Norvitia.Globals.textManager.GetText("OK");
			}
			LabelButtonOK.text = buttonOKConfirm;
			LabelButtonOK.maxChars = buttonOKConfirm.Length;
			LabelButtonOK.Commit();
			
			if (GoRate != null)
			{
				GoRate.SetActive(false);
			}
			GoButtonConfirm.SetActive(false);
			GoButtonCancel.SetActive(false);
			GoButtonOK.SetActive(true);
			if (GoTextInput != null)
			{
				GoTextInput.SetActive (false);
			}
			break;

		case MSGBOX_TYPE.YES_NO:
			if (buttonOKConfirm.Length == 0)
			{
				buttonOKConfirm = Norvitia.Globals.textManager.GetText("YES");
			}
			if (buttonCancel.Length == 0)
			{
				buttonCancel = Norvitia.Globals.textManager.GetText("NO");
			}
			LabelButtonConfirm.text = buttonOKConfirm;
			LabelButtonConfirm.maxChars = buttonOKConfirm.Length;
			LabelButtonConfirm.Commit();
			
			LabelButtonCancel.text = buttonCancel;
			LabelButtonCancel.maxChars = buttonCancel.Length;
			LabelButtonCancel.Commit();
			
			if (GoRate != null)
			{
				GoRate.SetActive(false);
			}
			GoButtonConfirm.SetActive(true);
			GoButtonCancel.SetActive(true);
			GoButtonOK.SetActive(false);
			if (GoTextInput != null)
			{
				GoTextInput.SetActive (false);
			}
			break;
			
		// The rate prompt shows only its GoRate group, whose answers go to the ButtonRate handlers
		// rather than OnComplete.
		case MSGBOX_TYPE.RATE:
			if (GoRate != null)
			{
				GoRate.SetActive(true);
			}
			GoButtonConfirm.SetActive(false);
			GoButtonCancel.SetActive(false);
			GoButtonOK.SetActive(false);
			if (GoTextInput != null)
			{
				GoTextInput.SetActive (false);
			}
			break;
			
		case MSGBOX_TYPE.TEXT:
			// Text entry reuses the confirm and cancel buttons with their labels exactly as
			// passed, with no fallback text.
			LabelButtonConfirm.text = buttonOKConfirm;
			LabelButtonConfirm.maxChars = buttonOKConfirm.Length;
			LabelButtonConfirm.Commit();
			
			LabelButtonCancel.text = buttonCancel;
			LabelButtonCancel.maxChars = buttonCancel.Length;
			LabelButtonCancel.Commit();
			
			TextInput.isKey = false;
			TextInput.isName = true;
			TextInput.Text = string.Empty;
			
			if (GoRate != null)
			{
				GoRate.SetActive(false);
			}
			GoButtonConfirm.SetActive(true);
			GoButtonCancel.SetActive(true);
			GoButtonOK.SetActive(false);
			
			if (GoTextInput != null)
			{
				GoTextInput.SetActive (true);
			}
			TextInput.isSelected = false;
			TextInput.SetFocus();
			
			// Focus is requested now and again half a second later through InvokeSetTextFocus.
			Invoke("InvokeSetTextFocus",0.5f);
			
			// Any earlier blink is destroyed first. Each step waits 0.5 s and then turns the
			// cursor yellow, then transparent. OnCompleteTweenCursor replays the sequence, so the
			// cursor keeps blinking about once a second.
			if (TweenTextCursor != null)
			{
				TweenTextCursor.Destroy();
			}
			TweenTextCursor = new TweenSequence(LabelTextCursor, OnCompleteTweenCursor);
			TweenTextCursor.Add (0.01f, new GoTweenConfig().setDelay(0.5f).colorProp("colorCommit", Color.yellow));
			TweenTextCursor.Add (0.01f, new GoTweenConfig().setDelay(0.5f).colorProp("colorCommit", new Color(1f,1f,1f,0f)));
			TweenTextCursor.Play();
			break;
		}
		
		// Only a closed or closing box animates in, so calling Show while it is open just swaps the
		// contents. The box returns to the origin because Hide parks it at 5000, 5000.
		if (transMessageBox.gameObject.activeSelf == false || isClosing)
		{
			transContents.localScale = Vector3.zero;
			Go.to (transContents, 0.2f, new GoTweenConfig().scale(1.0f));
			
			transMessageBox.SetX(0f);
			transMessageBox.SetY(0f);
			transMessageBox.gameObject.SetActive(true);
			
			spriteBlackBack.color = new Color(0f,0f,0f,0f);
			Go.to (spriteBlackBack, 0.2f, new GoTweenConfig().colorProp("color", new Color(0f,0f,0f,0.7f)));
		}
	}
	
	public void Hide(bool forceClose = false)
	{
		if (stayOpen && !forceClose)
			return;

		// Deactivating, parking and clearing wait until the 0.2 s shrink finishes, so isActive
		// stays true during the closing animation.
		hideTween = Go.to(transContents, 0.2f, new GoTweenConfig().scale(0.0f).onComplete(tween=>
    	{
			transMessageBox.gameObject.SetActive(false);
			transMessageBox.SetX(5000f);
			transMessageBox.SetY(5000f);
			textMessage.text = string.Empty;
			isActive = false;
		}));
			
		hideBackTween = Go.to (spriteBlackBack, 0.2f, new GoTweenConfig().colorProp("color", new Color(0f,0f,0f,0f)));
	}
	
	public void OnCompleteTweenCursor()
	{
		TweenTextCursor.Play();
	}
	
	public void InvokeSetTextFocus()
	{
		TextInput.isSelected = false;
		TextInput.SetFocus();
	}
	
	void ButtonClickedOutsideButtons()
	{
		if (OnClickedOusideButtons != null)
		{
			OnClickedOusideButtons();
		}
	}
	
	void ButtonConfirm()
	{
		Hide();
		// This runs even when stayOpen made Hide return early, and the callback fires in that case
		// too.
		textMessage.text = string.Empty;
		
		if (OnComplete != null)
		{
			OnComplete(MSGBOX_RESULT.CONFIRM);
		}
	}
	
	void ButtonCancel()
	{
		Hide();
		textMessage.text = string.Empty;
		
		if (OnComplete != null)
		{
			OnComplete(MSGBOX_RESULT.CANCEL);
		}
	}
	
	void ButtonRateNo()
	{
		Norvitia.Globals.savegame.rateShow = false;
		Norvitia.Globals.savegame.rateAskCount = 0;
		Norvitia.Globals.saveManager.Save(true);
		Hide();
	}
	
	void ButtonRateMaybe()
	{
		// Maybe resets only the ask counter and leaves rateShow unchanged.
		Norvitia.Globals.savegame.rateAskCount = 0;
		Norvitia.Globals.saveManager.Save(true);
		Hide();
	}
	
	/// <summary>
	/// Yes does not call Hide: the box stays up while the review page is open.
	/// </summary>
	void ButtonRateYes()
	{
		ratingWaitingForReturn = true;
		Norvitia.Globals.savegame.rateShow = false;
		Norvitia.Globals.savegame.rateAskCount = 0;
		Norvitia.Globals.saveManager.Save(true);

		Application.OpenURL(NorvitiaNetwork.Instance.GetUrlRateReview());
	}
	
	void OnApplicationPause(bool paused)
	{
		// Only a resume after a yes rating closes the box, and clearing the flag makes later
		// resumes do nothing.
		if (!paused && ratingWaitingForReturn)
		{
			ratingWaitingForReturn = false;
			Hide();
		}
	}
	
	void Update()
	{
		// In text entry, Enter confirms and Escape cancels. A plain notice confirms on either key,
		// and yes/no and rate dialogs have no keys. GetKeyUp fires once per release, so one press
		// gives one click.
		if (MsgBoxType == MSGBOX_TYPE.TEXT)
		{
			if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
			{
				ButtonConfirm();
			}
			else if (Input.GetKeyUp(KeyCode.Escape))
			{
				ButtonCancel();
			}
		}
		else if (MsgBoxType == MSGBOX_TYPE.OK)
		{
			if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Escape))
			{
				ButtonConfirm();
			}
		}
	}
}
