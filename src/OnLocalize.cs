/*
 * Called by a TextBehavior after it has looked up its text and before it shows it.
 */
public delegate void OnLocalize(TextBehavior t);
