using System.ServiceProcess;

namespace CM_PDF2CADDYTIFFSVC
{
    static class Program
    {
        /// <summary>
        /// 해당 응용 프로그램의 주 진입점입니다.
        /// </summary>
        static void Main()
        {
			ServiceBase[] ServicesToRun;
			ServicesToRun = new ServiceBase[]
			{
				new CM_PDF2CADDYTIFFSVC()
			};
			// Run blocks until every listed service has stopped.
			ServiceBase.Run(ServicesToRun);


        }
    }
}
