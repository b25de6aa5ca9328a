/*
 * Base for GuldanBoss states: stores the boss; Enter and Exit optional, Update abstract.
 */
using UnityEngine;

public abstract class BaseGuldanState
{
    protected GuldanBoss boss;

    public BaseGuldanState(GuldanBoss boss)
    {
        this.boss = boss;
    }

    public virtual void Enter() { }
    public virtual void Exit() { }
    public abstract void Update();
}
