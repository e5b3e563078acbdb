/*
 * Data holder for one popup message, filled by a constructor that copies its four arguments into
 * the public fields.
 */
using UnityEngine;

public class PopupMessageItem 
{
public string Message;
public string Icon;
public bool RotateIcon;
public bool WaitUntilNextMessage;

public PopupMessageItem(string theMessage, string theIcon, bool theRotateIcon, bool theWaitUntilNextMessage)
{
	Message = theMessage;
	Icon = theIcon;
	RotateIcon = theRotateIcon;
	WaitUntilNextMessage = theWaitUntilNextMessage;
}
}
