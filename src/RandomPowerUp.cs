/*
 * Makes power-ups. Specific maps indices 0 to 4 to flight, speed, shield, magnet and trap, and
 * returns null for any other index. Random picks from all five, FirstRandom picks from the first
 * three, and RandomDistantAI always returns speed.
 */
using System;
using UnityEngine;

public class RandomPowerUp
{
    public static PowerUp Random()
    {
        // Integer Range excludes the upper bound, so it yields 0 to 4 and all five power-ups can
        // be picked.
        return Specific(UnityEngine.Random.Range(0, 5));
    }

    public static PowerUp RandomDistantAI()
    {
        return new SpeedPowerUp();
    }

    public static PowerUp Specific(int index)
    {
        switch (index)
        {
            case 0: return new FlightPowerUp();
            case 1: return new SpeedPowerUp();
            case 2: return new ShieldPowerUp();
            case 3: return new MagnetPowerUp();
            case 4: return new TrapPowerUp();
        }

        return null;
    }

    public static PowerUp FirstRandom()
    {
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0: return new FlightPowerUp();
            case 1: return new SpeedPowerUp();
            case 2: return new ShieldPowerUp();
        }

        return null;
    }
}
