/*
 * A press or release of an input area.
 */
public delegate void InputHandler();
