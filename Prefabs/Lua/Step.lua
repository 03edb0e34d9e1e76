-- What the step and part scripts share, read before each of them: a tapped option card presses the
-- card, whose pick goes to onPick; the guide opens a subject, the start guide on the first when the
-- step has one.
function WireOptions(onPick)
    for i = 0, self.optionButtons.Length - 1 do
        local option = self.optionButtons[i]
        option:GetComponent("Button").onClick:AddListener(function()
            option:OnPointerDown(nil)
            option:OnPointerUp(nil)
        end)
        option.ChooseAnswerCallBack = onPick
    end
end

function OpenGuide()
    if self.CurSubject == 0 and self.guideStartAudioClip then
        self:OpenGuideStart()
    else
        self:OpenGuideTip(true)
    end
end
