/*
 * Done once Time.time reaches the end set by the last Start. Before any Start the end is zero, so
 * the timer already reads done.
 */
using UnityEngine;

public class TimedAction
{
	public float lifetime;

	private float end;

	public TimedAction(float lifetime)
	{
		this.lifetime = lifetime;
	}

	public void Start()
	{
		end = Time.time + lifetime;
	}

	public void StartLifetime(float lifetime)
	{
		this.lifetime = lifetime;
		Start();
	}

	public bool TrueDone()
	{
		return Time.time >= end;
	}
}
