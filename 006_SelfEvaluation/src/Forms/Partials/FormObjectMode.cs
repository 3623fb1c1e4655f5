/// <summary>
/// Numbers the form object display modes from 1: Build, View and Edit.
/// </summary>
public enum FormObjectMode {
    Build = 1,
    View = 2,
    Edit = 3
}
