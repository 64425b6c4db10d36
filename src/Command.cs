/*
 * Abstract base with a protected constructor and an Execute that does nothing.
 */
using UnityEngine;

public abstract class Command
{
    protected Command()
    {
    }

    public void Execute()
    {
    }
}
