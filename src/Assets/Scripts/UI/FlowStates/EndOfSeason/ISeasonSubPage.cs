/*
 * An end-of-season page: fades in with a completion callback and is told when it is entered.
 */
using System;

public interface ISeasonSubPage
{
    void DoFadeIn(Action callback);
    void OnPageEntered();
}
