// Stand-in for the Senparc.CO2NET package, which no registry here serves: the controllers only name
// these namespaces in using lines and call nothing in them.
namespace Senparc.CO2NET { }
namespace Senparc.CO2NET.Cache { }
