/*
 * Throws NotSupportedException when a checked condition is false, so missing setup fails at once.
 */
using System;

public static class H
{
	public static void Assert(bool assertion)
	{
		if (!assertion)
			throw new NotSupportedException();
	}
}
