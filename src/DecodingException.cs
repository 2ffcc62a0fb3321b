/*
 * Exception type whose only added behaviour is an optional message.
 */
using System;

public class DecodingException : Exception
{
	public DecodingException()
	{
	}
	
	public DecodingException(string message) : base(message)
	{
	}
}
