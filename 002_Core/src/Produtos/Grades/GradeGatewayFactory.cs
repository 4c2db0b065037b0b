/*
 * Builds the grade gateway; each call returns a new GradeGateway.
 */
namespace Core.Produtos.Grades
{
    public class GradeGatewayFactory
    {
		public static IGradeGateway Make()
        {
            return new GradeGateway();
        }
    }
}
