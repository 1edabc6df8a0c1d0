/*
 * Raised when the combo changes, with the ultra charge and the total combo of hits.
 */
public delegate void ComboEventHandler(int ultraCharge, int totalCombo);
