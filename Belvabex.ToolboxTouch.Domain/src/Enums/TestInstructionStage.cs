/*
 * Stages of a test instruction, numbered explicitly from 2 through 6.
 */
namespace Belvabex.ToolboxTouch.Domain.Enums
{
    public enum TestInstructionStage
    {
        TestInstruction = 2,
        Mounting = 3,
        Inspection = 4,
        FinalInspection = 5,
        EndOfTest = 6,
    }
}
