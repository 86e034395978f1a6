// Namespace of the quest meta content, named by GameDataManager's using line.
namespace Dorteria.MetaContent.Quest
{
}
