/*
 * Marks a field for an Inspector drawer and can store an enum name; the attribute holds only that
 * string and draws nothing itself.
 */
using System;
using UnityEngine;

/// <summary>
/// Adding this attribute to an enum type variable will
/// cause a custom inspector GUI drawer to be run next
/// time that variable is rendered in the Inspector.
/// </summary>
public class EnumFlagAttribute : PropertyAttribute {


    /// <summary>
    /// Type of enum we want to use.
    /// </summary>
    public string enumName;

    public EnumFlagAttribute() { }
    public EnumFlagAttribute(string name) { enumName = name; }
}
