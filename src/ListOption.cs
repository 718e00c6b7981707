/*
 * Add, delete or clear operations for a list, numbered 0 to 2.
 */
using UnityEngine;
 
public enum ListOption
{
    ADD,
    DELETE,
    CLEAR
}
