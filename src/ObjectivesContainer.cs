/*
 * Objective data: name, text, and Frisian text that defaults to empty.
 */
using UnityEngine;

public class ObjectivesContainer
{
    public string name;
    public string text;
    public string frisianText = string.Empty;
}
