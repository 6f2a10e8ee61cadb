// Imported by MQSBFrameController (using MQSBStoryIDExtensions;); nothing from it is used
namespace MQSBStoryIDExtensions
{
}
