/*
 * Holds the shared major.minor version prefix string.
 */
using System;

internal class VersionNumber
{
    public const String MajorMinorPrefix = "7.26.";
}
