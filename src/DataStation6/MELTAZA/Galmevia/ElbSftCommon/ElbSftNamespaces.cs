// The ElbowSoft SDK's common part, its file utilities, its connection control and its translation are not in
// the first commit.
// The helpers of this part name their namespaces in using directives and call nothing of them.
namespace MELTAZA.Galmevia.ElbSftCommon
{
}

namespace MELTAZA.Galmevia.OBFileUtilities
{
}

namespace MELTAZA.Galmevia.ElbUIConnProgCtrl
{
}

namespace MELTAZA.Internationalisation.Translation
{
}
