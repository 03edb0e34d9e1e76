-- The review step's part (a picture and spoken options): the guide opens each subject and reads the
-- options; a tapped option is the answer.
local SubmitAnswer = 2008 -- EEVENT_TYPE.EEVENT_SUBMIT_ANSWER: submits the picked option

function Init()
    for i = 0, self.optionButtons.Length - 1 do
        local option = self.optionButtons[i]
        option:GetComponent("Button").onClick:AddListener(function()
            option:OnPointerDown(nil)
            option:OnPointerUp(nil)
        end)
        option.ChooseAnswerCallBack = function(picked, answer)
            CS.UnityFramework.BroadcastManager.Broadcast(SubmitAnswer)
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
