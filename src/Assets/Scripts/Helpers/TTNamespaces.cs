// Namespaces that scripts import (using TT; using TTSDK; using TTSDK.UIRedux;) and that hold nothing the game uses
namespace TT
{
}

namespace TTSDK
{
}

namespace TTSDK.UIRedux
{
}
