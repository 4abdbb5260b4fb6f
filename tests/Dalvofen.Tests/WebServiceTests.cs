using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CommonSerivces;
using CommonService;
using Xunit;

namespace Dalvofen.Tests
{
    [Collection("web")]
    public class WebServiceTests
    {
        readonly WebStandIn web;
        public WebServiceTests(WebStandIn web) => this.web = web;

        static UserData LogIn(string user, string pass)
        {
            var result = new LoginService().Login(user, pass);
            Assert.True(result.success, result.Message);
            return result.data;
        }

        [Fact]
        public void Login_GivesTheUserDataOfTheAccount()
        {
            var data = LogIn("admin@pelnenix.example", "admin123");
            Assert.Equal(("admin@pelnenix.example", "PelnenixAdmin", ChangePasswordService.GetMd5Dec("admin123"), "Pelnenix"),
                (data.userName, data.userCategoryName, data.passWord, data.companyName));
            Assert.Equal(data.id, LoginService.UserID);
            Assert.False(string.IsNullOrEmpty(LoginService.Token));
        }

        [Fact]
        public void Login_RefusesWithTheReasonTheClientShows()
        {
            Assert.Equal("passwrong", new LoginService().Login("oem@example.com", "wrong").Message);
            Assert.Equal("passwrong", new LoginService().Login("nobody@example.com", "x").Message);
            Assert.Equal("ACCOUNT_UNDER_REVIEW", new LoginService().Login("review@example.com", "review123").Message);
            Assert.Equal("USER_DISABLED", new LoginService().Login("disabled@example.com", "disabled123").Message);
            var student = new LoginService().Login("student@example.com", "student123");
            Assert.Equal("NOT_STUDY", student.Message);
            Assert.NotEqual(Guid.Empty, LoginService.UserID);
        }

        [Fact]
        public void Register_StoresAnAccountUnderReview_Once()
        {
            var user = $"new{Guid.NewGuid():N}@example.com";
            Assert.True(new LoginService().RegisterUser(user, "pw1", "Shop", "Street 2", "123", "NL", "Nina New").success);
            Assert.Equal("ACCOUNT_UNDER_REVIEW", new LoginService().Login(user, "pw1").Message);
            Assert.False(new LoginService().RegisterUser(user, "pw2", "Shop", "Street 2", "123", "NL", "Nina New").success);
        }

        [Fact]
        public void ForgottenPassword_IsResetWithTheMailedCode()
        {
            var service = new ChangePasswordService();
            Assert.False(service.QueryEmailExist("nobody@example.com"));
            Assert.True(service.QueryEmailExist("line@pelnenix.example"));
            Assert.Equal("INVAILD_VERIFY_CODE", service.FindChangeMyPassword("000000", "line@pelnenix.example", "line456").Message);
            var code = web.Outbox("line@pelnenix.example");
            Assert.True(service.FindChangeMyPassword(code, "line@pelnenix.example", "line456").success);
            LogIn("line@pelnenix.example", "line456");
            Assert.True(service.QueryEmailExist("line@pelnenix.example"));
            Assert.True(service.FindChangeMyPassword(web.Outbox("line@pelnenix.example"), "line@pelnenix.example", "line123").success);
        }

        [Fact]
        public void ChangePassword_ChangesTheLoggedInAccount()
        {
            LogIn("service@pelnenix.example", "service123");
            Assert.True(new ChangePasswordService().ChangePassword("service456"));
            Assert.Equal("passwrong", new LoginService().Login("service@pelnenix.example", "service123").Message);
            Assert.Equal(ChangePasswordService.GetMd5Dec("service456"), LogIn("service@pelnenix.example", "service456").passWord);
            Assert.True(new ChangePasswordService().ChangePassword("service123"));
        }

        [Fact]
        public async Task Firmwares_AreFilteredAndDownloadable()
        {
            LogIn("oem@example.com", "oem123");
            var service = new FirmwaresService();
            Assert.Equal(new[] { "V1.3.0", "V1.3.1" }, service.GetFirmwares("DV-C100", null, null).Select(f => f.firmwareVer));
            Assert.Equal(new[] { "V1.3.1" }, service.GetFirmwares("DV-C100", "TC022000", "ms0100").Select(f => f.firmwareVer));
            Assert.Null(service.GetFirmwares("DV-UNKNOWN"));
            var file = await new HttpClient().GetByteArrayAsync(service.GetFirmwares("DV-MK20")[0].firmwareUrl);
            Assert.Equal(500, file.Length);
        }

        [Fact]
        public void BetaFirmware_IsFoundOrTellsNotFoundAndExpired()
        {
            LogIn("oem@example.com", "oem123");
            var service = new QueryBetaFirmwareService();
            var beta = service.Query("DV-C100", "BETA2024");
            Assert.Equal("V1.4.0-beta", beta.data.firNumber);
            Assert.Null(beta.data.errormessage);
            Assert.Equal(800, new HttpClient().GetByteArrayAsync(beta.data.reserveOne).Result.Length);
            Assert.Contains("found", service.Query("DV-C100", "NOPE").data.errormessage.ToLower());
            Assert.Contains("expired", service.Query("DV-C100", "OLDBETA").data.errormessage);
        }

        [Fact]
        public async Task UpdateLog_IsUploadedAndListedByCompanyAndDate()
        {
            var user = LogIn("service@pelnenix.example", "service123");
            var sn = Guid.NewGuid().ToString("N");
            Assert.True(new FirmwaresService().UploadLog(user.companyId.ToString(), new UpdateLogReq
            {
                companyId = user.companyId.ToString(), unitCategoryName = "Motor", unitModel = "DV-C100", unitSN = sn,
                unitOldVer = "V1.2.3", unitNewVer = "V1.3.0", email = user.userName, addTime = DateTime.Now,
            }));
            var today = DateTime.Today;
            var log = await PelnenixService.GetPelnenixUpdateLog(today.ToString("yyyy-MM-dd"), today.AddDays(1).ToString("yyyy-MM-dd"));
            Assert.Equal("V1.3.0", log.Single(l => l.unitSN == sn).unitNewVer);
            Assert.Empty(await PelnenixService.GetPelnenixUpdateLog(today.AddDays(-3).ToString("yyyy-MM-dd"), today.ToString("yyyy-MM-dd")));
        }

        [Fact]
        public void FaultReport_IsListedWithFeedback_AndTakesAComplaint()
        {
            var user = LogIn("dealer@example.com", "dealer123");
            var service = new MotorErrorReportService();
            var sn = Guid.NewGuid().ToString("N");
            Assert.True(service.SendReport(new MotorErrorReq { addUserId = user.id.ToString(), model = "DV-C100", motorSn = sn, errorData = "10F0", notes = "noise" }).success);
            var page = service.QueryReports(user.id.ToString(), 1).data;
            var report = page.list.First();
            Assert.Equal((sn, "noise", DateTime.Today), (report.motorSn, report.notes, report.addTime.Date));
            Assert.True(page.total >= 1);
            var feedback = service.QueryFeedback(report.id).data;
            Assert.Contains(sn, feedback.Single().oemFeedback);
            Assert.True(service.Complaint(Guid.Parse(report.id), user.userName, "too slow").success);
            Assert.Contains(service.QueryFeedback(report.id).data, f => f.oemFeedback.Contains("too slow"));
            Assert.False(service.Complaint(Guid.NewGuid(), user.userName, "lost").success);
        }

        [Fact]
        public void Faq_OrderLog_AndProductLookups()
        {
            LogIn("dealer@example.com", "dealer123");
            Assert.Equal("电机无助力", new MeasureService().GetALL(1).data.Single().tittle);
            Assert.Equal(2, new MeasureService().GetALL(0).data.Length);
            var orders = new OrderPartsService().QueryLog().data;
            Assert.Equal(("ORD-0001", "Speed sensor", 2), (orders.Single().orderNumber, orders[0].accessories[0].accessoryName, orders[0].accessories[0].quantity));
            Assert.True(new ProductAuthorizationService().IsAuthorized("DV-C100", "MSN20240002"));
            Assert.False(new ProductAuthorizationService().IsAuthorized("DV-C100", "XSN"));
            var model = new QueryModelService().IsBelongToDalvofen("DV-MK20 & more");
            Assert.Equal(("PBU", "DV-MK20"), (model.data.productCategoryName, model.data.productModel));
            Assert.False(new QueryModelService().IsBelongToDalvofen("XX-1").success);
        }

        [Fact]
        public async Task Pelnenix_BikeModelsAndProductionLog()
        {
            var user = LogIn("admin@pelnenix.example", "admin123");
            var name = Guid.NewGuid().ToString("N");
            Assert.True(await PelnenixService.PelnenixAddModelReq(user.companyId, new PelnenixAddModelReq { ebikeModel = name, motorModel = "DV-C100", addTime = DateTime.Now }));
            var added = (await PelnenixService.GetPelnenixBikeModels()).Single(m => m.ebikeModel == name);
            Assert.Equal(user.companyId, added.companyId);
            Assert.True(await PelnenixService.PelnenixRemoveModelReq(added.id));
            Assert.DoesNotContain(await PelnenixService.GetPelnenixBikeModels(), m => m.ebikeModel == name);
            Assert.False(await PelnenixService.PelnenixRemoveModelReq(added.id));

            Assert.True(await PelnenixService.PelnenixBindReq(user.companyId, new PelnenixAddModelReq { frameNumber = name, ebikeModel = "City", motorSn = "MSN20240001", addTime = DateTime.Now }));
            var today = DateTime.Today;
            var logs = await PelnenixService.GetPelnenixBikeLog(user.companyId.ToString(), today.ToString("yyyy-MM-dd"), today.AddDays(1).ToString("yyyy-MM-dd"));
            Assert.Equal("MSN20240001", logs.Single(l => l.frameNumber == name).motorSn);
            Assert.Empty(await PelnenixService.GetPelnenixBikeLog(Guid.NewGuid().ToString(), today.ToString("yyyy-MM-dd"), today.AddDays(1).ToString("yyyy-MM-dd")));
        }
    }
}
