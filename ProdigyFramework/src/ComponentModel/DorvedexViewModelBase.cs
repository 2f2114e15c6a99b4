namespace DorvedexFramework.ComponentModel;

/// <summary>
/// The same view model base under the name some files import.
/// </summary>
public class ViewModelBase : ProdigyFramework.ComponentModel.ViewModelBase
{
}
