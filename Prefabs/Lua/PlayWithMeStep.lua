-- Play with me (and Practice): the guide opens each subject; a tapped card is the pick and shows the
-- submit button, whose tap answers.
local StudyStart = 2031 -- ESetSubmitBtn.StudyStart: shows (true) the submit button

function Init()
    for i = 0, self.optionButtons.Length - 1 do
        local option = self.optionButtons[i]
        option:GetComponent("Button").onClick:AddListener(function()
            option:OnPointerDown(nil)
            option:OnPointerUp(nil)
        end)
        option.ChooseAnswerCallBack = function(picked, answer)
            CS.UnityFramework.BroadcastManager.Broadcast(StudyStart, true)
        end
    end
end

function IntoScene()
    if self.CurSubject == 0 and self.guideStartAudioClip then
        self:OpenGuideStart()
    else
        self:OpenGuideTip(true)
    end
end
