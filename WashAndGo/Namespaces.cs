// Namespaces that files of the program import without taking any type from them: declared here
// so that those imports resolve.
namespace WashAndGo.Position { }
namespace WashAndGo.ViewModel.Helper { }
namespace WashAndGo.ViewModel.Language { }
namespace WashAndGo.ViewModel.Dtos { }
namespace WashAndGo.Model.Tools { }
namespace WashAndGo.Model.Setup { }
namespace WashAndGo.Gui { }
namespace WashAndGo.Controller.Delegates { }
namespace WashAndGo.Framework.ErrorReporter { }
namespace WashAndGo.Logging { }
namespace AbCommons.Converter { }
namespace AbCommons.Enums { }
namespace AbCommons.Interfaces { }
namespace AbCommons.Model { }
namespace AbCommons.Singleton { }
namespace AbCommons.Threads { }
namespace AbCommons.Types { }
namespace AbDefault.ViewModel.ViewModels.Support { }
namespace AbCommons.Images { }
namespace AbHelper { }
namespace AbUpdate { }
namespace AbLanguage.Wpf { }
namespace AbLanguage.AbLanguage { }
