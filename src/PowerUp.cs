/*
 * Abstract power-up contract: decide use from a motor, activate on it, and give a name.
 */
using UnityEngine;

public abstract class PowerUp
{
    public abstract bool ShouldBeUsed(CustomCharacterMotor motor);
    public abstract void Activate(CustomCharacterMotor motor);
    public abstract string GetName();
}
