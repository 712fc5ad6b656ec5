// Stands in for the NativeShare plugin (the device share sheet): a share is printed.
using UnityEngine;

public class NativeShare
{
	private string m_Subject = string.Empty;
	private string m_Text = string.Empty;

	public NativeShare SetSubject(string subject)
	{
		m_Subject = subject;
		return this;
	}

	public NativeShare SetText(string text)
	{
		m_Text = text;
		return this;
	}

	public void Share()
	{
		Debug.Log("[NativeShare] Share " + m_Subject + ": " + m_Text);
	}
}
