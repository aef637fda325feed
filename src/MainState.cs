/*
 * Holds the game's top-level state and in-game sub-state as static fields shared by every caller;
 * the SetState overloads pick which field to write by argument type.
 */
using UnityEngine;


public class MainState
{
    public enum State
    {
        Home, Ingame, GameOver, Pause, Waiting, Exit
    }

    public enum StateIngame
    {
        Free, Runing, Wait
    }

    static public State state;

    static public StateIngame stateIngame;
    

    static public void SetState(State newState) {

        state = newState;
    }

    static public State GetState
    {
        get{ return state; }
    }

    static public void SetState(StateIngame newState)
    {

        stateIngame = newState;
    }

    static public StateIngame GetStateIngame
    {
        get { return stateIngame; }
    }
}
