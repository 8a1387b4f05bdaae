/*
 * Callback shape for the competition's moments (start, end, quit, time warnings).
 */
public delegate void CompetitionEvent();
